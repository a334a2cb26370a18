/*
 * Declares the handler signature for events that carry SearchBaseEventArgs.
 */
namespace ralmeVio
{
    namespace Web
    {              
        public delegate void SearchBaseEventEventHandler(object sender, SearchBaseEventArgs e);
    }
}
