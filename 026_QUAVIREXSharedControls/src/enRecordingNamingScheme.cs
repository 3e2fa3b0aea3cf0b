/*
 * Four naming schemes, valued Date 0 through AcqDateTime 3 in order.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enRecordingNamingScheme
    {
        Date,
        Previous,
        Job,
        AcqDateTime,
    }
}
