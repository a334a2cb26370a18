using System;

namespace ralmeVio.Components
{
    /// <summary>
    /// The event data of a MultiTemplateRepeater's change of page.
    /// </summary>
    public class PagingRepeaterPageChangedEventArgs : EventArgs
    {
    }
}
