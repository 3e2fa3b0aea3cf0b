using System;
using System.Collections.Generic;

using com.softwarekey.Client.Licensing;

namespace QUAVIREX.Licensing
{
    public partial class MotionAmplificationLicenseManager
    {
        /// <summary>
        /// The support (maintenance) end date of a licence id as the licence server knows it, or
        /// DateTime.MinValue when it is not known. Dates the server gave are cached for the process.
        /// </summary>
        public static DateTime LookupMaintenanceDate(int licenseId)
        {
            if (_maintDates == null)
            {
                _maintDates = new Dictionary<int, DateTime>();
            }

            DateTime maintenance;
            if (!_maintDates.TryGetValue(licenseId, out maintenance))
            {
                maintenance = License.LookupSupportExpiration(licenseId);
                if (maintenance != DateTime.MinValue)
                {
                    _maintDates[licenseId] = maintenance;
                }
            }
            return maintenance;
        }
    }
}
