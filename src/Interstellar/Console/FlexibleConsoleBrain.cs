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

    public enum ConsoleCallFormatPhase
    {
        PRE_REGISTER_OR_GO,
        COMPONENTS,
        METHODS,
    }

    /// <summary>
    /// Holds a prompt and an action. Both fields are private and nothing reads them here.
    /// </summary>
    public struct ConsoleShortcut
    {
        private string prompt;
        private Action action;
    }
}
