/*
 * Holds one action entry: an action type, a control type and an enabled flag. Each value is read
 * and written through its property with no checks or events.
 */
namespace QUAVIREX.Shared.Controls
{
    public class ActionItem
    {
        private enItemActionType _actionType;
        private enActionControlType _controlType;
        private bool _enabled;

        /// <summary>
        /// The two-argument form leaves the entry enabled; use the three-argument form to create it
        /// disabled.
        /// </summary>
        public ActionItem(enItemActionType actionType, enActionControlType controlType)
        {
            _actionType = actionType;
            _controlType = controlType;
            _enabled = true;
        }

        public ActionItem(enItemActionType actionType, enActionControlType controlType, bool enabled)
        {
            _actionType = actionType;
            _controlType = controlType;
            _enabled = enabled;
        }

        #region Properties

        public enItemActionType ActionType
        {
            get
            {
                return _actionType;
            }

            set
            {
                _actionType = value;
            }
        }

        public enActionControlType ControlType
        {
            get
            {
                return _controlType;
            }

            set
            {
                _controlType = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                _enabled = value;
            }
        }
        #endregion Properties

    }
}
