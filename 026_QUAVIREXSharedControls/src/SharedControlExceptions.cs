using System;

namespace QUAVIREX.Shared.Controls
{
    //added to distinguish duplicate instance exception from general exceptions because
    //it is fairly common (hittning Settings can trigger it)
    public class DuplicateInstanceException : Exception
    {
    }

    public class AppResourceCollisionException : Exception
    {
    }

    public class HierarchyVersionException : Exception
    {
    }

    public class SharedControlEnumHelpers
    {
        /// <summary>
        /// Gives the text for each known direction and "??" for any other value, with no exception
        /// thrown.
        /// </summary>
        public static string DirectionString(enDirection direction)
        {
            switch (direction)
            {
                case enDirection.X:
                    return "X";
                case enDirection.Y:
                    return "Y";
                case enDirection.X_Y:
                    return "X_Y";
                case enDirection.Z:
                    return "Z";
                default:
                    return "??";
            }
        }
    }
}
