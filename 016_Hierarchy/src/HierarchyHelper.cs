/*
 * Rebuilds the item that owns a piece of data, either a measurement location or a job, from rows
 * read through an open SQLite connection. A parentMeasLocId of zero or more selects the
 * MeasurementLocations path and parentJobId is ignored; a negative value such as -1 makes the
 * method look up parentJobId in Jobs instead. Only the first matching row is read, and the result
 * is null when that row is missing. The company argument supplies only the database ID given to
 * the new object, and the read helpers fill the other constructor values.
 */
using QUAVIREX.Common;
using System;
using System.Data.SQLite;

namespace Hierarchy
{
    public class HierarchyHelper
    {
        public static IItem DataParentBuilder(int parentMeasLocId, int parentJobId, SQLiteConnection conn, IItem company)
        {
            IItem parent;
            // For example, parentMeasLocId 0 is still a valid location ID here; only negative
            // values switch to the job lookup.
            if (parentMeasLocId >= 0)
            {
                string query = "SELECT * FROM MeasurementLocations WHERE MeasLocID = " + parentMeasLocId;
                MeasurementLocation measLoc = null;
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.HasRows)
                        {
                            string name, desc;
                            int orderOnParent, parentJobId2, mltID;
                            Guid guid;
                            MeasurementLocation.ReadMeasLocProperties(reader, out name, out desc, out orderOnParent, out guid, out mltID, out parentJobId2);
                            measLoc = new MeasurementLocation(name, desc, orderOnParent, guid, parentJobId2, company.DatabaseID);
                        }
                    }
                }

                parent = measLoc;
            }
            else
            {
                string query2 = "SELECT * FROM Jobs WHERE JobID = " + parentJobId;
                Job job = null;
                using (var cmd = new SQLiteCommand(query2, conn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.HasRows)
                        {
                            string name, desc;
                            int order, parentCompanyId;
                            Guid guid;
                            DateTime start, end;
                            Job.ReadJobProperties(reader, out name, out desc, out order, out start, out end, out guid, out parentCompanyId);
                            // The start and end dates read from the row are passed after the
                            // database ID, in the order the Job constructor takes them.
                            job = new Job(name, desc, order, guid, parentCompanyId, company.DatabaseID, start, end);
                        }
                    }
                }

                parent = job;
            }

            return parent;
        }
    }
}
