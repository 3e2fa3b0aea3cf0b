namespace Hierarchy
{
    /// <summary>
    /// Represents the container of jobs that do not belong to a company.
    /// </summary>
    public class UnassignedJobContainer
    {
        /// <summary>
        /// Create Folder instance to represent the unassigned job container
        /// </summary>
        /// <param name="parent">parent of the unassigned job container.</param>
        /// <returns>Folder instance representing the unassigned job container.</returns>
        public static Folder GetContainer(IItem parent)
        {
            // Unlike the device root, this container takes its database from the parent, and -1
            // marks it as having no table row.
            return new Folder("Unassigned", " ", -1, parent, enItemType.UnassignedJobContainer);
        }

        /// <summary>
        /// Fixed image index for the container in the hierarchy control.
        /// </summary>
        public int ImageIndex
        {
            get { return 4; }
        }
    }
}
