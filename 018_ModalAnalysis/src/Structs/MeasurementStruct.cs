using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// One measured direction of a measurement location (its X, Y or Z motion, or the scalar of a
    /// DAQ channel). Two measurements are equal when their Ids are.
    /// </summary>
    [Serializable]
    public class MeasurementStruct
    {
        public MeasurementStruct(string id, string name, Orientation orientation, string parentId)
        {
            Id = id;
            Name = name;
            Orientation = orientation;
            ParentId = parentId;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public Orientation Orientation { get; set; }

        /// <summary>
        /// Id of the measurement location it belongs to.
        /// </summary>
        public string ParentId { get; set; }

        public override bool Equals(object obj)
        {
            MeasurementStruct other = obj as MeasurementStruct;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
