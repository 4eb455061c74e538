/*
 * Holds one library image's category, file name, display name and tags inside the static
 * ImageLibrary. The tags array is kept privately and is exposed only through a new read-only
 * wrapper built on each GetTagList call.
 */
#pragma warning disable 1591
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.Diagram {
    public static partial class ImageLibrary {
        private class LibraryImageInfo {
            public LibraryImageInfo(string category, string fileName, string name, params string[] tags) {
                Category = category;
                FileName = fileName;
                Name = name;
                // A null tags argument becomes an empty array, so GetTagList never has to wrap
                // null.
                mTags = tags ?? new string[0];
            }

            public String FileName;
            public String Category;
            public String Name;

            public ReadOnlyCollection<String> GetTagList() {
                return new ReadOnlyCollection<String>(mTags);
            }
            private string[] mTags;
        }
    }
}
