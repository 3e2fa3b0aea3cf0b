// Stand-in for the release call of the camera maker's wrapper that 015's partial ManagedAVIRecorder
// makes: the recorder holds nothing native here.
using System;

namespace FlyCapture2Managed
{
    public partial class ManagedAVIRecorder
    {
        private void Destroy()
        {
        }
    }
}
