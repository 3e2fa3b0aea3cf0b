using System.Collections.Generic;
using System.Drawing;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    /// <summary>
    /// The application logger that DaqSupport asks the main form for, and the image provider,
    /// settings, ROI colours and hierarchy project that the panes ask it for, as MainModalForm.cs
    /// holds them (its fields and accessors, lines 45-57, 375 and 1292-1304). MainModalForm.cs is
    /// not in the build yet; when it comes in, this file goes out (the members would be declared
    /// twice).
    /// </summary>
    public partial class MainModalForm
    {
        private static ImageProvider _imageProvider = new ImageProvider();
        private static LorraRex.QUAVIREX_log _logger = null;
        private static AppSettingsModal _appSettingsModal = null;
        private static AppSettingsShared _appSettingsShared = null;
        private static List<Color> _listROIClrs = null;
        public static Hierarchy.ModalProject Hierarchy_ModalProject { get; set; } = null;

        public static string AppId => QUAVIREX.Shared.Controls.Properties.Resources.ID_ModalAnalysis;

        public static ImageProvider GetImageProvider() => _imageProvider;

        public static LorraRex.QUAVIREX_log GetLogger() => _logger;

        public static List<Color> GetRoiColors() => _listROIClrs;

        public static AppSettingsModal GetAppSettingsModal() => _appSettingsModal;

        public static AppSettingsShared GetAppSettingsShared() => _appSettingsShared;
    }
}
