using CamScan;
using Xunit;

namespace CamScan.Tests
{
    public class ListFilesFilterTests
    {
        [Fact]
        public void IsImage_CountsImageExtensionsInAnyCase()
        {
            // Only the extension counts, in any case, with or without a folder part.
            Assert.True(ListFilesFilter.IsImage(@"scan\page1.jpg"));
            Assert.True(ListFilesFilter.IsImage("page2.JPG"));
            Assert.True(ListFilesFilter.IsImage("page3.Tif"));
            Assert.False(ListFilesFilter.IsImage("merged.pdf"));
            Assert.False(ListFilesFilter.IsImage("noextension"));
        }

        [Fact]
        public void FilesFilter_FollowsTheEnabledLists()
        {
            // FilesFilter follows static flags that all tests share. The finally puts back the
            // defaults (images on, other files off) that the first assert expects.
            try
            {
                Assert.Equal(".jpg,.jpeg,.png,.gif,.bmp,.tif", ListFilesFilter.FilesFilter);
                ListFilesFilter.ExeFilesEnable = true;
                Assert.Equal(".jpg,.jpeg,.png,.gif,.bmp,.tif,.docx,.pdf,.txt", ListFilesFilter.FilesFilter);
                ListFilesFilter.ImageEnable = false;
                Assert.Equal(".docx,.pdf,.txt", ListFilesFilter.FilesFilter);
                ListFilesFilter.ExeFilesEnable = false;
                // With both lists off the filter is the empty string, not null.
                Assert.Equal("", ListFilesFilter.FilesFilter);
            }
            finally
            {
                ListFilesFilter.ImageEnable = true;
                ListFilesFilter.ExeFilesEnable = false;
            }
        }
    }
}
