/*
 * Command objects for the cheat console. A base class holds the id, description and usage text,
 * and two subclasses wrap an action that takes either no argument or one typed argument. Invoke
 * runs the stored action.
 */
using System;
public class DebugCommandBase
{
    private string _commandId;
    private string _commandDescription;
    private string _commandFormat;
    /// <summary>
    /// Read-only, set once by the constructor.
    /// </summary>
    public string commandId { get { return _commandId; } }
    public string commandDescription { get { return _commandDescription; } }
    public string commandFormat { get { return _commandFormat; } }

    public DebugCommandBase(string commandId, string commandDescription, string commandFormat)
    {
        _commandId = commandId;
        _commandDescription = commandDescription;
        _commandFormat = commandFormat;
    }
}

public class DebugCommand : DebugCommandBase
{
    private Action command;

    public DebugCommand(string commandId, string commandDescription, string commandFormat, Action command) : base(commandId, commandDescription, commandFormat)
    {
        this.command = command;
    }

    public void Invoke()
    {
        command.Invoke();
    }
}

public class DebugCommand<T> : DebugCommandBase
{
    /// <summary>
    /// Receives an already converted T; callers must turn the typed text into T before calling
    /// Invoke.
    /// </summary>
    private Action<T> command;

    public DebugCommand(string commandId, string commandDescription, string commandFormat, Action<T> command) : base(commandId, commandDescription, commandFormat)
    {
        this.command = command;
    }

    public void Invoke(T value)
    {
        command.Invoke(value);
    }
}
