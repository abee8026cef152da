/*
 * Builds and registers a Manager that matches the Revit version. Versions at or above the decoded
 * threshold use paths24 and get an extra Register_24 call, while older ones use pathsBefore24.
 * Both kinds register the cleaner, and the manager is returned.
 */
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using ObsoleteStoragesManager.ManagerNS;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Environment
{
	public class ObsoleteStorageManagerRunner
	{
		public ObsoleteStorageManagerRunner()
		{
		}
		
		public static Manager Run(UIControlledApplication App, string RevitVers, List<string> pathsBefore24, List<string> paths24)
		{
			// Compares the trimmed text character by character, not as numbers.
			if (Operators.CompareString(RevitVers.Trim(), StringDecoder.Decode(1483168860), false) >= 0)
			{
				Manager mng = new Manager(paths24);
				mng.Register(App);
				mng.Register_24(App);
				mng.RegisterCleaner(App);
				return mng;
			}
			else 
			{
				Manager mng = new Manager(pathsBefore24);
				mng.Register(App);
				mng.RegisterCleaner(App);
				return mng;
			}
			
		}
	}
}
