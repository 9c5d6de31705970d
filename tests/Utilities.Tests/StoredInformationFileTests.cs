/*
 * Checks a per-folder store that keeps lists of strings under keys. Adding appends, and the add,
 * read and remove calls each take the folder path, so every call sees what earlier calls wrote.
 * Duplicates are kept, keys are case-sensitive, and a folder with no store reads as empty.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Utilities.Tests
{
    public class StoredInformationFileTests
    {
        [Fact]
        public void SavedItemsAreAddedReadAndRemoved()
        {
            using (TempFolder folder = new TempFolder())
            {
                StoredInformationFile.AddItemsToStoredFile(folder.Path, "recent", new List<string> { "a", "b" });
                StoredInformationFile.AddItemsToStoredFile(folder.Path, "recent", new List<string> { "a", "c" });
                StoredInformationFile.AddItemsToStoredFile(folder.Path, "other", new List<string> { "b" });

                // The two adds append without merging, so "a" appears twice, in call order.
                Assert.Equal(new[] { "a", "b", "a", "c" }, StoredInformationFile.GetStoredItemsForKey(folder.Path, "recent"));
                // Keys match case-sensitively: "Recent" finds nothing.
                Assert.Empty(StoredInformationFile.GetStoredItemsForKey(folder.Path, "Recent"));
                // The count spans all keys: 4 items under "recent" plus 1 under "other" gives 5.
                Assert.Equal(5, StoredInformationFile.GetAllStoredStoredItems(folder.Path).Count);

                StoredInformationFile.RemoveItemFromStoredFile(folder.Path, "recent", "c");
                Assert.Equal(new[] { "a", "b", "a" }, StoredInformationFile.GetStoredItemsForKey(folder.Path, "recent"));

                // Removing "a" takes out both of its occurrences, leaving only "b", and other keys
                // keep their items.
                StoredInformationFile.RemoveItemsFromStoredFile(folder.Path, "recent", new List<string> { "a" });
                Assert.Equal(new[] { "b" }, StoredInformationFile.GetStoredItemsForKey(folder.Path, "recent"));
                Assert.Equal(new[] { "b" }, StoredInformationFile.GetStoredItemsForKey(folder.Path, "other"));
            }
        }

        [Fact]
        public void FolderWithoutTheFileAnswersEmpty()
        {
            using (TempFolder folder = new TempFolder())
            {
                Assert.Empty(StoredInformationFile.GetAllStoredStoredItems(folder.Path));
                // Adding into a folder that does not exist does not throw, and the later read
                // still finds nothing.
                StoredInformationFile.AddItemsToStoredFile(Path.Combine(folder.Path, "missing"), "k", new List<string> { "v" });
                Assert.Empty(StoredInformationFile.GetStoredItemsForKey(Path.Combine(folder.Path, "missing"), "k"));
            }
        }
    }
}
