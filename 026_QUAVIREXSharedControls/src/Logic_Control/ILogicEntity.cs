/*
 * Declares ILogicEntity, anything exposing a settable Guid ParentId.
 */
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using System;

namespace QUAVIREX.Shared.Controls.Logic_Control
{
    public interface ILogicEntity
    {
        Guid ParentId { get; set; }
    }
}
