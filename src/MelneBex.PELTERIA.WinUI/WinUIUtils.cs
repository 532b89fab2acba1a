using System;
using System.Drawing;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.WinUI
{
	/// <summary>
	/// Texts and images of the console (UIResources), and checks shared by its forms.
	/// </summary>
	public sealed class WinUIUtils
	{
		/// <summary>
		/// Whether the multiple users wizard's current row keeps the default settings of its profile.
		/// </summary>
		public static bool IsDefault = true;

		/// <summary>
		/// Only static members, so there are no instances.
		/// </summary>
		private WinUIUtils()
		{
		}

		public static string getResourceString(string key)
		{
			// When the key is missing, GetString gives null rather than throwing.
			return UIResources.ResourceManager.GetString(key, UIResources.Culture);
		}

		public static Image getResourceImage(string key)
		{
			// When the key is missing this gives null; a resource that is not an Image throws
			// InvalidCastException.
			return (Image)UIResources.ResourceManager.GetObject(key, UIResources.Culture);
		}

		/// <summary>
		/// Adds up the drop-down lists that are to be synced.
		/// </summary>
		/// <param name="totalSize">Gets the items of all synced drop-down lists.</param>
		/// <param name="largestListSize">Gets the items of the largest synced drop-down list.</param>
		/// <returns>Whether the lists fit in the configuration data sent to a handheld.</returns>
		public static bool CheckDropDownListsSize(ref int totalSize, ref int largestListSize, DTOFieldInfo[] dtoFieldInfoList)
		{
			// Both outputs are reset, so they count only this call's list, and a null list gives 0
			// and 0.
			totalSize = 0;
			largestListSize = 0;
			if (dtoFieldInfoList != null)
			{
				foreach (DTOFieldInfo fieldInfo in dtoFieldInfoList)
				{
					// Null entries and lists that are not synced add nothing.
					if (fieldInfo == null || !fieldInfo.SyncDropDown) continue;
					int size = fieldInfo.DropDownSize;
					totalSize += size;
					if (size > largestListSize) largestListSize = size;
				}
			}
			// Only the total decides the result. For example, synced lists of 10, 25 and 5 give a
			// total of 40 and a largest of 25, and 40 is checked.
			return ConfigDataValues.IsValidConfigDataSize(totalSize);
		}
	}
}
