/*
 * Lets the user pick the kind of import source and sends the wizard to that source's settings
 * page. When the page is shown, it looks for an importer in SharedData, then in the project
 * settings, then as a clone of the last-used importer, and otherwise makes a new one. It then sets
 * the source to a text file if none is set and checks the matching radio button. Every source is
 * kept in SharedData under its type name, so when the user moves on, ensureSource can bring back
 * an earlier source of the chosen type with its settings intact.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Microsoft.Win32;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	partial class SourceSelectPage : ImportInfoPage
	{
		private ApplicationContext mContext;

		public SourceSelectPage(ApplicationContext context)
		{
			InitializeComponent();

			mContext = context;
			// OnShowing always checks one of the sources, so Next applies from the start.
			CanMoveToNextPage = true;
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);

			SharedData["Context"] = mContext;

			Importer importer;
			object storedImporter;

			if (SharedData.TryGetValue("Importer", out storedImporter))
				importer = (Importer)storedImporter;
			else
				importer = null;

			if (importer == null)
				importer = mContext.ProjectSettings.Importer;

			// Working on a clone keeps the wizard's edits off the stored setting object itself.
			if (importer == null && Settings.Default.LastUsedImporter != null)
				importer = Settings.Default.LastUsedImporter.Clone();

			if (importer == null)
				importer = new Importer();

			SharedData["Importer"] = importer;

			if (importer.Source == null)
				importer.Source = new TextFileSource();

			storeCurrentSource();

			if (importer.Source is TextFileSource)
			{
				rdoText.IsChecked = true;
			}
			else if (importer.Source is ExcelSource)
			{
				rdoExcel.IsChecked = true;
			}
			else if (importer.Source is FogBugzSource)
			{
				rdoFogBugz.IsChecked = true;
			}
			else if (importer.Source is SharepointSource)
			{
				rdoSharepoint.IsChecked = true;
			}
		}

		private void storeCurrentSource()
		{
			var importer = (Importer)SharedData["Importer"];
			// The key is the type's short name, so each source type has one slot and a newer
			// source of that type replaces the older one. Importer and its Source must already be
			// set, which OnShowing ensures.
			SharedData[importer.Source.GetType().Name] = importer.Source;
		}

		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			base.OnMovingToNextPage(e);

			var importer = (Importer)SharedData["Importer"];
			
			if (rdoText.IsChecked == true)
			{
				ensureSource<TextFileSource>(importer);
				e.Page = GetPage<TextFilePage>();
			}
			else if (rdoExcel.IsChecked == true)
			{
				ensureSource<ExcelSource>(importer);
				e.Page = GetPage<ExcelPage>();
			}
			else if (rdoFogBugz.IsChecked == true)
			{
				ensureSource<FogBugzSource>(importer);
				e.Page = GetPage<FogBugzPage>();
			}
			else if (rdoSharepoint.IsChecked == true)
 			{
 				ensureSource<SharepointSource>(importer);
                e.Page = GetPage<SharepointPage>();
 			}
			
			storeCurrentSource();
		}

		private void ensureSource<T>(Importer importer) where T : ImportSource, new()
		{
			// reuse the previous source of the same type, if there was one
			if (!(importer.Source is T))
			{
				object storedSource;
				
				// If the stored entry is of another type, the as cast gives null and a fresh T is
				// created below.
				if (SharedData.TryGetValue(typeof(T).Name, out storedSource))
					importer.Source = storedSource as T;

				if (!(importer.Source is T))
					importer.Source = new T();
			}
		}
	}
}
