using IxveTo;
using IxveTo.Sdk;
using Google.Protobuf;
using ImageAccess;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using LorraRex;
using QUAVIREX.AutoAssetAlarm;

using Newtonsoft.Json;

using static System.Net.Mime.MediaTypeNames;

using SegResult = QUAVIREX.Segmentation.SegmentationResult;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace RecordingViewer
{
    /// <summary>
    /// Encapsulates a segmentation result and it's class count.
    /// </summary>
    public class AutoSpeedUIObject
    {
        /// <summary>
        /// Gets or sets the segmentation result for this object.
        /// </summary>
        public SegResult Segmentation { get; set; }

        /// <summary>
        /// Gets or sets the class count for this object.
        /// </summary>
        public int ClassCount { get; set; }

        /// <summary>
        /// Returns a string representation of this class.
        /// </summary>
        /// <returns>Returns the string representation of this class instance.</returns>
        public override string ToString()
        {
            // A missing segmentation or one with an empty label always shows as "None", whatever
            // the class count.
            if (Segmentation != null && !string.IsNullOrEmpty(Segmentation.Label))
            {
                // A count of zero or below is left off. For example, label "Car" with count 3
                // gives "Car 3", and with count 0 gives "Car".
                if (ClassCount > 0)
                {
                    return $"{Segmentation.Label} {ClassCount}";
                }
                else
                {
                    return $"{Segmentation.Label}";
                }
            }

            return "None";
        }
    }

    /// <summary>
    /// Specifies the serializable settings of the auto speed display.
    /// </summary>
    [DataContract]
    public class AutoSpeedConfiguration
    {
        /// <summary>
        /// Specifies the direction to step when displaying finding transparency values.
        /// </summary>
        [DataMember]
        public int Direction { get; set; }
        /// <summary>
        /// Specifies the transparency to use to display segmentation results.
        /// </summary>
        [DataMember]
        public int Transparency { get; set; }

        /// <summary>
        /// Specifies the low limit to discard small blobs found in the segmentation results.
        /// </summary>
        [DataMember]
        public float LowLimit { get; set; }
    }
}
