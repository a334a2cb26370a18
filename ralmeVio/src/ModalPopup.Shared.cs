namespace ralmeVio
{
    namespace Web
    {
        /// <summary>
        /// Defines a modal popup control that contains the adequate interface methods (LoadControls and ClosePopup)
        /// The implementation is the responsibility of the derived class
        /// This should only be implemented by the direct container of the trigger modal popup so that we prevent multiple initialization of the controls inside it
        /// </summary>
        public interface IModalPopupContainer
        {
            /// <summary>
            /// Triggered when the modal popup is loaded
            /// </summary>
            void LoadControls(ModalPopupEventArgs e);

            /// <summary>
            /// Triggered when the modal popup is closed
            /// The implementation has the responsibility to trigger the close action in the code behind or the javascript
            /// </summary>
            void ClosePopup(ModalPopupEventArgs e);
        }

        /// <summary>
        /// Handler signature for popup events. It carries the same ModalPopupEventArgs type that
        /// IModalPopupContainer's LoadControls and ClosePopup take, so a handler can pass its
        /// argument straight to the container.
        /// </summary>
        public delegate void ModalPopupHandler(object sender, ModalPopupEventArgs e);
    }
}
