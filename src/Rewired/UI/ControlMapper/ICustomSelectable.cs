namespace Rewired.UI.ControlMapper {
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    /// <summary>
    /// A selectable interface for UGUI selectables that allows specifying some properties required for bi-direcitonal
    /// and vertical-only/horizontal-only navigation / disabled sub-container navigation support.
    /// 
    /// If an object implements this interface, Control Mapper's SelectableNavigationSupport component will use these
    /// properties to control navigation behavior in complex configurations where some containers need to be skipped
    /// or only have vertical links or horizontal links but not both. It is also useed used for matching the original
    /// selectable when cancel is pressed on a disabled sub-container.
    /// 
    /// IMPORTANT: Set these all properties to null or remove the custom selectable component to return to normal
    /// behavior.
    /// </summary>
    public interface ICustomSelectable : ICancelHandler, IEventSystemHandler {

        /// <summary>
        /// The highlighted sprite to show when the selectable is disabled but highlighted.
        /// </summary>
        Sprite disabledHighlightedSprite { get; set; }

        /// <summary>
        /// The highlighted color to use when the selectable is disabled but highlighted.
        /// </summary>
        Color disabledHighlightedColor { get; set; }

        /// <summary>
        /// The highlighted animation trigger to use when the selectable is disabled but highlighted.
        /// </summary>
        string disabledHighlightedTrigger { get; set; }

        /// <summary>
        /// If true, the bottom-most selectable in a container will link to this selectable.
        /// If false, it will not link to this selectable.
        /// </summary>
        bool autoNavUp { get; set; }

        /// <summary>
        /// If true, this selectable can link down to the top-most selectable in a container.
        /// If false, it will not link down.
        /// </summary>
        bool autoNavDown { get; set; }

        /// <summary>
        /// If true, the right-most selectable in a container will link to this selectable.
        /// If false, it will not link to this selectable.
        /// </summary>
        bool autoNavLeft { get; set; }

        /// <summary>
        /// If true, this selectable can link right to the left-most selectable in a container.
        /// If false, it will not link right.
        /// </summary>
        bool autoNavRight { get; set; }

        /// <summary>
        /// Raised when cancel is pressed. For navigation support, this should be used by a disabled container or
        /// window to return to the original selectable.
        /// </summary>
        event UnityAction CancelEvent;
    }
}
