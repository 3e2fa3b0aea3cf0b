using System.Windows.Forms;
using QUAVIREX.Licensing;
using QUAVIREX.Modal.Structs;
using DevExpress.XtraBars;
using ImageAccess;
using QUAVIREX.Common.UI.Events;

namespace ModalAnalysis
{
}
