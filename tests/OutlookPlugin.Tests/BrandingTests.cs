using System.IO;
using Calrofen.OutlookPlugin;
using Calrofen.OutlookPlugin.Integration;
using Calrofen.OutlookPlugin.Outlook2010;
using Microsoft.Win32;
using SystemWrapper.Microsoft.Win32;
using Xunit;

namespace OutlookPlugin.Tests
{
    public class BrandingTests
    {
        /// <summary>
        /// Fixes the DPI level so each ribbon icon size can be checked without depending on the
        /// machine's screen.
        /// </summary>
        private class Screen : IDeviceGraphics
        {
            public int DpiLevel { get; set; }
        }

        [Fact]
        public void AgentRegistryPathIsTheVfsAgentsOnlyWhenItsKeyAndOutlookFolderExist()
        {
            // The shell key may already belong to the user, so cleanup removes only its Folders
            // value in that case and deletes the key only when this test created it.
            const string vfsKey = @"Software\Obvenia\Workplace CloudConnect", shellKey = @"SOFTWARE\Obvenia\Common\Workplace\ShellConfig\CC";
            string Chosen() => new PelvaLining(new RegistryWrap()).DesktopAgentRegistryConfigurationPath;
            var cu = Registry.CurrentUser;
            bool shellExisted = cu.OpenSubKey(shellKey) != null;
            try
            {
                using (var shell = cu.CreateSubKey(shellKey))
                {
                    shell.SetValue("Folders", new[] { Path.GetTempPath() });
                    // With an existing folder listed but no CloudConnect key, the plain agent path
                    // is chosen.
                    Assert.Equal(@"Obvenia\Workplace", Chosen());

                    // Only the key's presence matters here; it holds no values.
                    cu.CreateSubKey(vfsKey).Dispose();
                    Assert.Equal(@"Obvenia\Workplace CloudConnect", Chosen());

                    // A random name under the temp folder does not exist, so the choice falls back
                    // even though the CloudConnect key is still there.
                    shell.SetValue("Folders", new[] { Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) });
                    Assert.Equal(@"Obvenia\Workplace", Chosen());
                }
            }
            finally
            {
                // Passing false means a key that is already gone does not throw.
                cu.DeleteSubKeyTree(vfsKey, false);
                if (shellExisted) using (var shell = cu.OpenSubKey(shellKey, true)) shell.DeleteValue("Folders", false);
                else cu.DeleteSubKeyTree(shellKey, false);
            }
        }

        [Fact]
        public void InstallTypeChoosesAgentConfigurationPathsAndServer()
        {
            var branding = new PelvaLining();
            // Resolving paths also changes the branding's ServerAddress and ProductName, so the
            // order of these calls matters.
            var live = branding.ResolveDesktopAgentRegistryConfigurationPaths("live");
            Assert.Equal(("configuration", "client.workplace.obvenia.com"), (live.ConfigurationKeyPath, live.ClientHostNameKeyPath));
            Assert.Equal("api.workplace.example", branding.ServerAddress);

            var qa = branding.ResolveDesktopAgentRegistryConfigurationPaths("qa");
            Assert.Equal((@"configuration\qa", "qa.workplace.obvenia.com"), (qa.ConfigurationKeyPath, qa.ClientHostNameKeyPath));
            // After "qa" is resolved, the server and product name carry the install type as well.
            Assert.Equal(("qa.workplace.example", "Obvenia Workplace Outlook Plugin qa"), (branding.ServerAddress, branding.ProductName));
        }

        [Fact]
        public void IconNamesFollowExtensionSizeAndStateAndNameBrandResources()
        {
            var images = new PelvaLiningImages();
            const string icons = "Calrofen.OutlookPlugin.Images.FileIcons.";
            // These names fix the mapping: a bare lower-case "pdf" gets PDF at Small, ".pdf" at
            // Large gets FILE, and "DOCX" gets WORD.
            Assert.Equal(icons + "_18x18.PDF.png", images.GetIconNameForExtension("pdf", FileIconSize.Small));
            Assert.Equal(icons + "_32x32.FILE.png", images.GetIconNameForExtension(".pdf", FileIconSize.Large));
            Assert.Equal(icons + "_128x128.WORD.png", images.GetIconNameForExtension("DOCX", FileIconSize.ExtraLarge));
            Assert.Equal(icons + "_32x32.icon_folder_loading_32.png", images.GetIconNameForFolder(FileIconSize.Large, FileIconState.Loading));
            // At ExtraLarge the loading state has no folder image of its own, so the normal FOLDER
            // name is expected.
            Assert.Equal(icons + "_128x128.FOLDER.png", images.GetIconNameForFolder(FileIconSize.ExtraLarge, FileIconState.Loading));
            Assert.Equal(icons + "_18x18.PROJECT.png", images.GetIconNameForProject(FileIconSize.Small, FileIconState.Normal));
            Assert.Equal(icons + "_128x128.icon_loading_18.png", images.GetIconNameForProject(FileIconSize.ExtraLarge, FileIconState.Loading));

            // Every name the brand gives is one of its resources.
            foreach (FileIconSize size in new[] { FileIconSize.Small, FileIconSize.Large, FileIconSize.ExtraLarge })
            {
                // The empty extension makes sure the fallback name also exists as a resource.
                foreach (var extension in new[] { "zip", "mp3", "py", "xlsx", "swf", "css", "ai", "png", "indd", "eml", "psd", "pptx", "vsd", "ods", "txt", "mp4", "pages", "key", "numbers", "" })
                    Assert.NotNull(images.GetResourceStream(images.GetIconNameForExtension(extension, size)));
                foreach (var state in new[] { FileIconState.Normal, FileIconState.Loading })
                {
                    Assert.NotNull(images.GetResourceStream(images.GetIconNameForFolder(size, state)));
                    Assert.NotNull(images.GetResourceStream(images.GetIconNameForProject(size, state)));
                }
            }

            Assert.NotNull(images.GetResourceStream(images.WindowIconResourceName));
            Assert.NotNull(images.GetResourceStream(images.GetWindowTitleImage()));
            // 96 DPI is 100% scaling, and 192 is 200%.
            foreach (var dpi in new[] { 96, 120, 144, 192 })
            {
                var ribbon = new PelvaLiningRibbonIcons(new Screen { DpiLevel = dpi }, new OfficeRibbonImageSizes());
                foreach (var name in new[] { ribbon.AttachLinkIcon, ribbon.UploadAndAttachLinkIcon, ribbon.SettingsIcon, ribbon.DevIcon })
                    Assert.NotNull(images.GetResourceStream(name));
            }
        }
    }
}
