/*
 * Adapts a task-returning delegate to WPF's ICommand. CanExecute always returns true and no guard
 * exists, so each Execute call awaits a new run even while an earlier run is still pending.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DraveVel.Core;

namespace DraveVel;

public sealed class AsyncCommand : ICommand
{
    private readonly Func<object?, Task> _execute;

    public AsyncCommand(Func<Task> execute)
    {
        // The parameter is discarded so that both constructors can share one stored delegate type.
        _execute = _ => execute();
    }

    public AsyncCommand(Func<object?, Task> execute)
    {
        _execute = execute;
    }

    public event EventHandler? CanExecuteChanged
    {
        add { }
        remove { }
    }

    public bool CanExecute(object? parameter) => true;

    /// <summary>
    /// Exceptions from the delegate are logged here rather than reaching the dispatcher.
    /// </summary>
    public async void Execute(object? parameter)
    {
        try
        {
            await _execute(parameter);
        }
        catch (Exception e)
        {
            Log.Error("command failed", e);
        }
    }
}
