/*
 * Event data carrying a single visibility flag, fixed at construction.
 */
namespace QuariDor.Domain.EventArgs
{
    using System;

    public class VisibilityToggleEvent : System.EventArgs
    {
        public bool IsVisible { get; }

        public VisibilityToggleEvent(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }
}
