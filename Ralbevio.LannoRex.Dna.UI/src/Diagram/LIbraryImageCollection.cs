/*
 * The library images shown by the image galleries of a diagram window, with a search filter.
 * SetContents keeps the full set, SetFilter shows only the images whose library name, category or
 * one of whose tags matches the search text (all of them for an empty filter), and every change is
 * reported as one Reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class LIbraryImageCollection : ObservableCollection<ImageSource>
	{
		private List<ImageSource> mAllImages = new List<ImageSource>();
		private string mFilter;

		public void SetContents(IEnumerable<ImageSource> images)
		{
			mAllImages = images == null ? new List<ImageSource>() : new List<ImageSource>(images);
			mFilter = null;
			refresh();
		}

		public void SetFilter(string filter)
		{
			mFilter = filter;
			refresh();
		}

		private void refresh()
		{
			TextSearcher searcher = string.IsNullOrEmpty(mFilter) ? null : new TextSearcher(mFilter, true);
			Items.Clear();
			foreach (ImageSource image in mAllImages)
			{
				if (searcher == null || matches(searcher, image))
				{
					Items.Add(image);
				}
			}
			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		private static bool matches(TextSearcher searcher, ImageSource image)
		{
			var texts = new List<string>();
			texts.Add(ImageLibrary.GetLibraryName(image));
			texts.Add(ImageLibrary.GetLibraryCategory(image));
			var tags = ImageLibrary.GetLibraryTagList(image);
			if (tags != null)
			{
				texts.AddRange(tags);
			}
			var matcher = searcher.CreateMultiMatcher();
			foreach (string text in texts)
			{
				if (!string.IsNullOrEmpty(text))
				{
					matcher.AddMatchText(text);
				}
			}
			return matcher.Matches;
		}
	}
}
