/*
 * Tests ConfigurationManager's working copy, ConferenceCenterSection's parsing and LMException's
 * HTML text. Edits to the copy reach the live configuration that Load returns only through
 * SaveCopy, which updates that object in place, and the first test undoes its own edit at the end.
 */
namespace PortalTests
{
    using System;
    using Microsoft.LiveMeeting;
    using Xunit;

    public class ConfigurationTests
    {
        [Fact]
        public void CopyKeepsChangesUntilSavedAndExportImportBringsThemBack()
        {
            // The group goes into a fresh working copy only, so the live configuration must not
            // list it yet.
            ConfigurationManager.ReloadCopy().Organizer.AddDirGroup("NORTH\\Members");
            Assert.Contains("NORTH\\Members", ConfigurationManager.LoadCopy().Organizer.DirGroups.ToArray());
            Assert.DoesNotContain("NORTH\\Members", ConfigurationManager.Load().Organizer.DirGroups.ToArray());

            // After the export, ReloadCopy throws the unsaved change away and ImportCopy must
            // bring it back from the exported copy.
            ConfigurationManager.ExportCopy();
            Assert.DoesNotContain("NORTH\\Members", ConfigurationManager.ReloadCopy().Organizer.DirGroups.ToArray());
            Assert.Contains("NORTH\\Members", ConfigurationManager.ImportCopy().Organizer.DirGroups.ToArray());
            // The imported copy must still carry the conference center admin password, so the
            // export includes it.
            Assert.Equal("ccadmin-pass", ConfigurationManager.LoadCopy().ConferenceCenter.CcAdminPassword);

            Configuration current = ConfigurationManager.Load();
            ConfigurationManager.SaveCopy();
            Assert.Same(current, ConfigurationManager.Load());
            Assert.Contains("NORTH\\Members", current.Organizer.DirGroups.ToArray());
            ConfigurationManager.LoadCopy().Organizer.RemoveDirGroup("NORTH\\Members");
            ConfigurationManager.SaveCopy();
            Assert.DoesNotContain("NORTH\\Members", current.Organizer.DirGroups.ToArray());
        }

        [Fact]
        public void DirectoryParametersAndPasswordCharacterKinds()
        {
            ConferenceCenterSection cc = new ConferenceCenterSection();
            // Items are separated by semicolons and written as name=value with spaces trimmed;
            // looking up "broken", which has no equals sign, gives null.
            cc.CcDirectoryServiceParameters = " accountNamePolicy = emailnickname ;server=dc1;broken";
            Assert.Equal("emailnickname", cc.CcDirectoryServiceParametersDictionary["accountNamePolicy"]);
            Assert.Equal("dc1", cc.CcDirectoryServiceParametersDictionary["server"]);
            Assert.Null(cc.CcDirectoryServiceParametersDictionary["broken"]);

            // Characters are sorted by kind in order of appearance: "aB3_!xY9" gives upper "BY",
            // lower "ax", digits "39" and special "!", and the underscore lands in none of the
            // four.
            cc.CcPasswordCharacters = "aB3_!xY9";
            Assert.Equal("BY", cc.CcPasswordUpperCaseCharacters);
            Assert.Equal("ax", cc.CcPasswordLowerCaseCharacters);
            Assert.Equal("39", cc.CcPasswordDigitCharacters);
            Assert.Equal("!", cc.CcPasswordSpecialCharacters);
        }
    }

    public class LMExceptionTests
    {
        /// <summary>
        /// The exception is really thrown, so it has a stack trace naming this method, which the
        /// stack-trace case looks for.
        /// </summary>
        private static Exception Thrown()
        {
            try
            {
                try
                {
                    throw new InvalidOperationException("inner <b>");
                }
                catch (Exception inner)
                {
                    throw new LMException(LMExceptionType.Directory_ActiveDirectoryError, inner);
                }
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        [Fact]
        public void ToHtmlShowsInnerExceptionsAndStackTracesOnlyWhenAsked()
        {
            Exception exception = Thrown();
            // The two flags add the inner exception's message and the stack trace; each added part
            // follows an HTML line break, and the inner message is HTML-encoded.
            string plain = LMException.ToHtml(exception, false, false);
            Assert.Equal("The directory could not be searched.", plain);

            string inner = LMException.ToHtml(exception, true, false);
            Assert.Equal("The directory could not be searched.<br>inner &lt;b&gt;", inner);

            string stack = LMException.ToHtml(exception, false, true);
            Assert.StartsWith("The directory could not be searched.<br>", stack);
            Assert.Contains("Thrown", stack);
            Assert.DoesNotContain("inner", stack);
        }

        [Fact]
        public void ToHtmlShowsParametersWithTheirLabels()
        {
            // The label key is shown as its label, here "Domain: ", ahead of the encoded value.
            LMException exception = new LMException(LMExceptionType.Directory_UnrecogonizedDomain,
                new ParamList(new Param("Param_DomainName", "<X>")));
            Assert.Equal("The domain is not known to the directory.<br>Domain: &lt;X&gt;", LMException.ToHtml(exception, true, true));
            Assert.Equal(LMExceptionType.Directory_UnrecogonizedDomain, exception.ExceptionType);
        }
    }
}
