/*
 * Registers FileInfoProvider for FileInfo, so property grids get its string converter and
 * save-file dialog editor; any registration error is only printed to the console.
 */
namespace SoltaNor.WinApp.PropertySupport
{
	using System;
	using System.ComponentModel;
	using System.IO;

	internal static class PropertySupport
	{
		public static void Initialize()
		{
			try {
				TypeDescriptor.AddProvider(new FileInfoProvider(), typeof(FileInfo));
			} catch (Exception e) {
				Console.WriteLine("Property Support Deactivated:\n{0}", e);
			}
		}
	}
}
