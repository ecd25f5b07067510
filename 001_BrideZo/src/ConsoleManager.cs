/*
 * Shows, hides or toggles a Windows console for the process, using kernel32 calls.
 * HasConsoleWindow decides the direction. Showing allocates a console and rebuilds Console's
 * cached writers through reflection. Hiding first points Console output and error at
 * TextWriter.Null, then frees the console.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

[SuppressUnmanagedCodeSecurity]
public static class ConsoleManager
{
    #region Native Methods

    [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
    static extern bool AllocConsole();

    [DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
    static extern bool FreeConsole();

    [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
    static extern IntPtr GetConsoleWindow();

    [DllImport("kernel32.dll")]
    static extern int GetConsoleOutputCP();

    #endregion Native Methods

    #region Public Methods

    public static bool HasConsoleWindow()
    {
        // A zero handle means the process has no console window attached.
        return (GetConsoleWindow() != IntPtr.Zero);
    }

    /// <summary>
    /// Console keeps cached writers. After AllocConsole, clearing its private _out and _error
    /// fields and calling InitializeStdOutError rebuilds them on the new console. This depends on those
    /// private members existing in .NET Framework's Console.
    /// </summary>
    public static void ShowConsole()
    {
        if (!HasConsoleWindow())
        {
            AllocConsole();
            InvalidateOutAndError();
        }
    }

    /// <summary>
    /// Redirects the writers before FreeConsole, so later Console writes are discarded instead of
    /// going to the freed console.
    /// </summary>
    public static void HideConsole()
    {
        if (HasConsoleWindow())
        {
            ZeroAndStopInputAndOutput();
            FreeConsole();
        }
    }

    public static void ToggleConsole()
    {
        if (HasConsoleWindow())
        {
            HideConsole();
        }
        else
        {
            ShowConsole();
        }
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// The three lookups return null if these members are missing, and the SetValue or Invoke calls
    /// below then throw.
    /// </summary>
    private static void InvalidateOutAndError()
    {
        var type = typeof(System.Console);

        var _out = type.GetField("_out", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var _error = type.GetField("_error", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var initializeStdOutError = type.GetMethod("InitializeStdOutError", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

        _out.SetValue(null, null);
        _error.SetValue(null, null);

        // Clearing both fields first is required: without it, the rebuilt writers would not
        // replace the cached ones that point at no console.
        initializeStdOutError.Invoke(null, new object[] { true });
    }

    static void ZeroAndStopInputAndOutput()
    {
        System.Console.SetOut(System.IO.TextWriter.Null);
        System.Console.SetError(System.IO.TextWriter.Null);
    }

    #endregion Private Methods
}
