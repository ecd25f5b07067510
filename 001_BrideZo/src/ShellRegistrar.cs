/*
 * Registers file associations for the current user in the registry and tells the shell about the
 * change through SHChangeNotify. RegisterAssociation writes a fixed set of keys for one extension
 * and application. RegisterCurrentProcess builds one ShellEntry for the running executable and
 * passes it to RegisterEntries. That method writes each entry with SetRegistryValues and notifies
 * the shell only when some stored value changed.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

public sealed class ShellRegistrar
{
	[DllImport("Shell32.dll", EntryPoint = "SHChangeNotify")]
	private static extern int SHChangeNotify(int wEventId, int uFlags, nint dwItem1, nint dwItem2);

	public static void RegisterAssociation(string extension, string executablePath, string applicationName)
	{
		try
		{
			// If OpenSubKey finds no key it returns null, the next call throws, and the catch
			// below discards the error, so nothing is written.
			using (RegistryKey classesKey = Registry.CurrentUser.OpenSubKey(StringTable.Get(276891391), writable: true))
			{
				using (RegistryKey extensionKey = classesKey.CreateSubKey(StringTable.Get(276901807) + extension))
				{
					using RegistryKey fileTypeKey = classesKey.CreateSubKey(extension + StringTable.Get(276891287));
					using RegistryKey fileTypeCommandKey = fileTypeKey.CreateSubKey(StringTable.Get(276891272)).CreateSubKey(StringTable.Get(276891316)).CreateSubKey(StringTable.Get(276891327));
					using RegistryKey fileExtsKey = Registry.CurrentUser.OpenSubKey(StringTable.Get(276891309), writable: true);
					using RegistryKey applicationsKey = classesKey.CreateSubKey(StringTable.Get(276890907));
					using RegistryKey applicationKey = applicationsKey.CreateSubKey(applicationName);
					using RegistryKey applicationCommandKey = applicationKey.CreateSubKey(StringTable.Get(276891272)).CreateSubKey(StringTable.Get(276891316)).CreateSubKey(StringTable.Get(276891327));
					using RegistryKey userExtensionKey = Registry.CurrentUser.CreateSubKey(StringTable.Get(276890894) + extension);
					using (RegistryKey iconKey = userExtensionKey.OpenSubKey(StringTable.Get(276891122)))
					{
						extensionKey.SetValue(string.Empty, extension + StringTable.Get(276891287), RegistryValueKind.String);
						classesKey.SetValue(string.Empty, extension + StringTable.Get(276891287), RegistryValueKind.String);
						classesKey.CreateSubKey(extension + StringTable.Get(276891287));
						fileTypeCommandKey.SetValue(string.Empty, StringTable.Get(276905868) + executablePath + StringTable.Get(276891107));
						fileExtsKey.SetValue(extension + StringTable.Get(276891024) + extension, 0);
						fileExtsKey.SetValue(StringTable.Get(276891011) + applicationName + StringTable.Get(276891063) + extension, 0);
						applicationCommandKey.SetValue(string.Empty, StringTable.Get(276905868) + executablePath + StringTable.Get(276891107));
						userExtensionKey.CreateSubKey(StringTable.Get(276891040)).SetValue(StringTable.Get(276890707), applicationName);
						userExtensionKey.CreateSubKey(StringTable.Get(276890715)).SetValue(extension + StringTable.Get(276891287), StringTable.Get(276905416));
						// The subkey opened as iconKey is deleted when present and then recreated,
						// so afterwards it holds only the current executable path.
						if (iconKey != null)
						{
							userExtensionKey.DeleteSubKey(StringTable.Get(276891122));
						}
						userExtensionKey.CreateSubKey(StringTable.Get(276891122)).SetValue(StringTable.Get(276890737), Process.GetCurrentProcess().MainModule.FileName);
					}
				}
			}
			// Runs only when every write above succeeded; any exception skips it and is discarded,
			// leaving the earlier writes in place.
			SHChangeNotify(134217728, 0, IntPtr.Zero, IntPtr.Zero);
		}
		catch (Exception)
		{
		}
	}

	public static void RegisterCurrentProcess()
	{
		string executablePath = Process.GetCurrentProcess().MainModule.FileName;
		ShellEntry entry = new ShellEntry();
		// Extension and ProgID use the same stored string.
		entry.SetExtension(StringTable.Get(276890750));
		entry.SetProgId(StringTable.Get(276890750));
		entry.SetDescription(StringTable.Get(276890729));
		entry.SetExecutablePath(executablePath);
		RegisterEntries(new ShellEntry[1] { entry });
	}

	public static void RegisterEntries(ShellEntry[] entries)
	{
		bool changed = false;
		foreach (ShellEntry entry in entries)
		{
			// Uses |= rather than a short-circuit ||, so every entry is written even after one
			// reports a change.
			changed |= SetRegistryValues(entry.GetExtension(), entry.GetProgId(), entry.GetDescription(), entry.GetExecutablePath());
		}
		if (changed)
		{
			// Skipped when all values already matched, so rerunning registration causes no shell
			// notification.
			SHChangeNotify(134217728, 4096, IntPtr.Zero, IntPtr.Zero);
		}
	}

	public static bool SetRegistryValues(string extension, string progId, string description, string executablePath)
	{
		bool changed = false;
		// Uses non-short-circuit |, so all three defaults are written: the extension key gets
		// progId, the progId key gets the description, and its command subkey gets executablePath
		// wrapped in two stored strings. The result is true if any one of them changed.
		bool extensionChanged = changed | SetDefaultValue(StringTable.Get(276890648) + extension, progId);
		string subkey = StringTable.Get(276890648) + progId;
		bool descriptionChanged = extensionChanged | SetDefaultValue(subkey, description);
		subkey = StringTable.Get(276890648) + progId + StringTable.Get(276890672);
		return descriptionChanged | SetDefaultValue(subkey, StringTable.Get(276905868) + executablePath + StringTable.Get(276891107));
	}

	private static bool SetDefaultValue(string keyPath, string value)
	{
		// CreateSubKey opens or creates the key, and the default value is written only when it
		// differs. A missing or non-string value reads as null and is overwritten.
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
		{
			if (key.GetValue(null) as string != value)
			{
				key.SetValue(null, value);
				return true;
			}
		}
		return false;
	}
}

/// <summary>One file-type registration passed to RegisterEntries.</summary>
public sealed class ShellEntry
{
	/// <summary>
	/// Setters store values unchecked, and RegisterEntries passes them straight into the registry
	/// paths.
	/// </summary>
	private string extension, progId, description, executablePath;
	public string GetExtension() => extension;
	public void SetExtension(string value) => extension = value;
	public string GetProgId() => progId;
	public void SetProgId(string value) => progId = value;
	public string GetDescription() => description;
	public void SetDescription(string value) => description = value;
	public string GetExecutablePath() => executablePath;
	public void SetExecutablePath(string value) => executablePath = value;
}
