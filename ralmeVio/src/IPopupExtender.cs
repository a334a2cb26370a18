/*
 * Contract for a popup extender with a readable, writable TemplateArguments string.
 */
namespace ralmeVio
{
    namespace Web
    {
        public interface IPopupExtender
        {
            string TemplateArguments
            {
            	get;
                set;
            }            
        }
    }
}
