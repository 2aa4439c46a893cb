/*
 * Declares the data types for console autocompletion: each AutoCompleteOption holds a completion
 * string, a category from AutoCompleteType and a parameter list, and ConsoleCallFormatPhase names
 * the stages of a console call.
 */
using System;

namespace Interstellar.Console
{
    public enum AutoCompleteType
    {
        GAMEOBJECTS,
        COMPONENT,
        FIELD,
        METHOD,
    }

    /// <summary>
    /// One suggestion of the autocomplete: only methods carry a parameter list.
    /// </summary>
    public class AutoCompleteOption
    {
        public string completeText;
        public string[] parameter;
        public AutoCompleteType type;

        /// <summary>
        /// The constructor keeps the parameter array reference it is given rather than a copy, so
        /// later edits to that array by the caller show through this option.
        /// </summary>
        public AutoCompleteOption(string completeText, string[] parameter, AutoCompleteType type)
        {
            this.completeText = completeText;
            this.parameter = parameter;
            this.type = type;
        }
    }

    public enum ConsoleCallFormatPhase
    {
        PRE_REGISTER_OR_GO,
        COMPONENTS,
        METHODS,
    }

    public struct ConsoleShortcut
    {
        private string prompt;
        private Action action;
    }
}
