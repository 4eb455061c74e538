/*
 * Hosts the options panes beside a list of groups. A pane is created the first time its group is
 * selected and reused after that, so unsaved edits survive switching between groups. The starting
 * group is the list item whose Name equals the given key, or the first item otherwise. OK calls
 * saveSettings on every pane opened in this session and then closes. Closing by any route stores
 * the window size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
   public partial class OptionsWindow : Window
   {
      /// <summary>
      /// Keyed by ListBoxItem Name and holding only panes the user has opened, so OK saves just
      /// those.
      /// </summary>
      private Dictionary<string, IApplicationOptionsPane> viewedPanes =
         new Dictionary<string, IApplicationOptionsPane>();
      public OptionsWindow(ApplicationContext context) : this (context, null) { }

      public OptionsWindow(ApplicationContext context, string initialSettingKey)
      {
         WindowUtility.HideIcon(this);

         ContentPane.SetContext(this, context);

         InitializeComponent();

         this.Height = Properties.Settings.Default.Options_WindowHeight;
         this.Width = Properties.Settings.Default.Options_WindowWidth;

         // For example, a key of "Network" that matches the third item selects index 2; a null or
         // unmatched key keeps 0.
         int indexToSelect = 0;
         for (int i = 0; i < lstOptionsGroupSelector.Items.Count; i++)
         {
            if (lstOptionsGroupSelector.Items[i] is ListBoxItem && ((ListBoxItem)lstOptionsGroupSelector.Items[i]).Name == initialSettingKey)
            {
               indexToSelect = i;
               break;
            }
         }

         lstOptionsGroupSelector.SelectedIndex = indexToSelect;



      }

      private void lstOptionsGroupSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Guards against the handler running before topicPanel exists.
         if (topicPanel != null)
         {
            topicPanel.Children.Clear();
            // Replaces the panel's single child. Every list item must be a ListBoxItem whose Name
            // is a key that getOptionsPane knows.
            topicPanel.Children.Add((UIElement)getOptionsPane((((ListBox)sender).SelectedItem as ListBoxItem).Name));
         }
      }

      private IApplicationOptionsPane getOptionsPane(string optionsPaneKey)
      {
         IApplicationOptionsPane optionsPane = null;

         // if the pane is already loaded, just reload that one, that way changes are retained
         // even if your not saving settings...
         if (viewedPanes.Keys.Contains(optionsPaneKey))
         {
            optionsPane = viewedPanes[optionsPaneKey];
         }

         if(optionsPane == null)
         {
            // These keys must match the ListBoxItem names in the window's markup.
            switch (optionsPaneKey)
            {
               case "Updates":
                  optionsPane = new OptionsUpdatesPane();
                  break;
               case "Network":
                  optionsPane = new OptionsNetworkPane();
                  break;
               case "Preferences":
                  optionsPane = new OptionsPreferencesPane();
                  break;
               case "SpellCheck":
                  optionsPane = new OptionsSpellCheckPane();
                  break;
               case "License":
                  optionsPane = new OptionsLicensePane();
                  break;
               case "About":
                  optionsPane = new OptionsAboutPane();                  
                  break;

               case "DnaResources":
                  optionsPane = new OptionsResourcesPane();
                  break;

               case "Ors":
                  optionsPane = new OptionsOrsPane();
                  break;

            }
            ((UserControl)optionsPane).Style = (Style)this.Resources["OptionsPaneStyle"];

            // Cached so the same instance, with its current edits, comes back on later selections
            // and is included when OK saves.
            viewedPanes.Add(optionsPaneKey, optionsPane);
         }
         return optionsPane;

      }

      private void btnOK_Click(object sender, RoutedEventArgs e)
      {
         foreach (IApplicationOptionsPane pane in viewedPanes.Values)
         {
            // Each pane decides what it writes; the network pane, for example, writes nothing
            // while an update is running.
            pane.saveSettings();
         }
         this.Close();
      }

      private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         // Runs on every close, including cancel, while pane settings are saved only through OK.
         Properties.Settings.Default.Options_WindowWidth = this.Width;
         Properties.Settings.Default.Options_WindowHeight = this.Height;
      }
   }
}
