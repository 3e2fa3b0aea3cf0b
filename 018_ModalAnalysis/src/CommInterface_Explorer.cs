/*
 * Two-way message link between this application and the Explorer process, built on the shared base
 * class with one channel name per direction. Each outgoing notice wraps a request type, a text
 * message and a context Guid in a TransportData and returns whether SendMessage succeeded. These
 * notices are file created, hierarchy item created, shared preferences changed and license
 * refresh. HierarchyChangedEvent raised through CommEvents is forwarded by a subscription made in
 * the constructor. Incoming messages arrive in AnnounceMessages, which routes them to the
 * delegates given at construction or to CommEvents.
 */
using System;
using Communications = CommunicationsLibrary;
using Structs = QUAVIREX.Modal.Structs;

using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    public class CommInterface_Explorer : CommunicationsLibrary.BaseCommInterface
    {
        /// <summary>
        /// Called with the message context for an incoming HIERARCHY_CHANGED. The preferences
        /// delegate below is called for SHAREDPREFERENCES_CHANGED.
        /// </summary>
        HierarchyChangedDelegate _hcd;
        SharedPreferencesChangedDelegate _spcd;

        public CommInterface_Explorer(LorraRex.QUAVIREX_log logger, HierarchyChangedDelegate hcd, SharedPreferencesChangedDelegate spcd, Communications.RefreshLicenseDelegate rld)
            : base("Explorer_to_Modal", "Modal_to_Explorer", rld, null)
        {
            _logger = logger;
            _hcd = hcd;
            _spcd = spcd;
            // Each raise of HierarchyChangedEvent sends a HIERARCHY_CHANGED message, and
            // HierarchyChanged discards the send result.
            CommEvents.Instance.HierarchyChangedEvent += this.HierarchyChanged;
        }

        /// <summary>
        /// Stores the reset delegate in the base field _rspd, which is set separately from the
        /// constructor arguments.
        /// </summary>
        public void SetResetSharedPreferencesDelegate(Communications.ResetSharedPrefDelegate rspd)
        {
            _rspd = rspd;
        }

        public bool FileCreated(Hierarchy.IItem context)
        {
            Communications.TransportData td = new Communications.TransportData(String.Empty, Communications.enRequestType.FILE_CREATED, context.Id);
            return SendMessage(td);
        }
        private void HierarchyChanged(System.Guid context)
        {
            Communications.TransportData td = new Communications.TransportData(String.Empty, Communications.enRequestType.HIERARCHY_CHANGED, context);
            SendMessage(td);
        }
        public bool HierarchyItemCreated(System.Guid context)
        {
            Communications.TransportData td = new Communications.TransportData(String.Empty, Communications.enRequestType.HIERARCHY_ITEM_CREATED, context);
            
            return SendMessage(td);
        }
        public bool SharedPreferencesChanged()
        {
            Communications.TransportData td = new Communications.TransportData(String.Empty, Communications.enRequestType.SHAREDPREFERENCES_CHANGED, System.Guid.Empty);

            return SendMessage(td);
        }
        public bool LicenseRefreshRequired(bool forceClose)
        {
            string msg = String.Empty;
            if (forceClose)
                msg = "CLOSE_IMMEDIATELY";
            // The force-close flag travels as the message text CLOSE_IMMEDIATELY, or as an empty
            // string when false. AnnounceMessages decodes it by the same string comparison.
            Communications.TransportData td = new Communications.TransportData(msg, Communications.enRequestType.LICENSE_REFRESH_REQUIRED, System.Guid.Empty);

            return SendMessage(td);
        }

        public override void AnnounceMessages(Communications.TransportData td)
        {
            switch (td.RequestType)
            {
                case Communications.enRequestType.HIERARCHY_CHANGED:
                    _hcd(td.MessageContext);
                    break;

                case Communications.enRequestType.SHAREDPREFERENCES_CHANGED:
                    _spcd();
                    break;

                case Communications.enRequestType.OPEN_NEW_PROJECT_REQUESTED:
                    // A message other than the three names leaves the enum's default value, and
                    // the new-project notification still goes out with it.
                    Structs.InputMode im = default(Structs.InputMode);
                    switch (td.Message)
                    {
                        case "Impact":
                            im = Structs.InputMode.Hammer;
                            break;
                        case "Shaker":
                            im = Structs.InputMode.Shaker;
                            break;
                        case "Operational":
                            im = Structs.InputMode.Operational;
                            break;
                    }
                    CommEvents.Instance.NotifyNewModalProject(td.MessageContext, im);
                    break;

                case Communications.enRequestType.OPEN_PROJECT_REQUESTED:
                    CommEvents.Instance.NotifyOpenModalProject(td.MessageContext);
                    break;

                case Communications.enRequestType.LICENSE_REFRESH_REQUIRED:
                    bool forceClose = td.Message == "CLOSE_IMMEDIATELY" ? true : false;
                    // _rld is the refresh delegate handed to the base constructor; it is called
                    // here with the decoded flag.
                    _rld(forceClose);
                    break;

                default:
                    break;
            }
        }
    }
}
