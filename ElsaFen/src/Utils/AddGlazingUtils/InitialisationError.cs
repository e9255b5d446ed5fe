/*
 * Builds a user-facing title and message for one of four model setup problems, chosen by the Type
 * passed to the constructor; each instance starts with Found set to true.
 */
namespace ElsaFen.Utils.AddGlazingUtils
{
    public class InitialisationError
    {
        private bool _found;

        /// <summary>
        /// Prefix shared by each title.
        /// </summary>
        private string _title = "Model Error. ";

        public enum Type
        {
            NoGlazedPanel,
            NoSolidPanel,
            NoAnalyticalProperties,
            NoMullions
        }

        public InitialisationError(Type errorType)
        {
            Found = true;
            // Each case appends its own text to the prefix; a Type value outside the four named
            // members leaves Title and Message null.
            switch (errorType)
            {
                case Type.NoGlazedPanel:
                    Title = _title + "No Analytical Parameters found for Glazed Panels";
                    Message = "No glazed panel families were found in the model. " +
                              "Please make sure that at least one panel family is " +
                              "present in the model where the Visual Light Transmittance parameter value is greater than zero.\n\n";
                    break;
                case Type.NoSolidPanel:
                    Title = _title + "No Analytical Parameters found for Solid Panels";
                    Message = "No solid panel families were found in the model.\n\n";
                    break;
                case Type.NoAnalyticalProperties:
                    Title = _title + "No Analytical Parameters set";
                    Message = "Please set the Analytical Parameters for at least one glazed and one solid curtain wall Panel family.\n\n";
                    break;
                case Type.NoMullions:
                    Title = _title + "No Mullion Families found.";
                    Message = "No mullion families were found in the model.\n\n";
                    break;
            }
        }

        /// <summary>
        /// Found is the only property settable from outside; Title and Message have private
        /// setters.
        /// </summary>
        public bool Found { get => _found; set => _found = value; }

        public string Title { get; private set; }

        public string Message { get; private set; }
    }
}
