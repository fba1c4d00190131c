using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The SunVote stand-in's hardware is shared by the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sytazo.Quiz.Tests
{
    /// <summary>
    /// Each test keeps the class lists in a new temporary folder, which .NET on Linux takes as the
    /// application data folder from XDG_CONFIG_HOME.
    /// </summary>
    public class QuizManagerBaseTests : IDisposable
    {
        private readonly string _configHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly QuizManagerBase _manager;

        public QuizManagerBaseTests()
        {
            // The folder must exist, or .NET gives an empty application data path.
            Directory.CreateDirectory(_configHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
            _manager = new QuizManagerBase();
        }

        public void Dispose()
        {
            Directory.Delete(_configHome, true);
        }

        private static IList<QuizClient> Clients(params string[] ids)
        {
            return ids.Select(id => new QuizClient(id, "Student " + id)).ToList();
        }

        [Fact]
        public void SetupPutsTheSavedClassFirstAndReplacesOneOfTheSameName()
        {
            _manager.Setup("Class 1", Clients("1"));
            _manager.Setup("Class 2", Clients("2"));
            _manager.Setup("Class 1", Clients("3", "4"));

            var classInfos = new QuizManagerBase().GetClassInfos();
            Assert.Equal(new[] { "Class 1", "Class 2" }, classInfos.Select(c => c.ClassName));
            Assert.Equal(new[] { "3", "4" }, classInfos[0].Clients.Select(c => c.Id));

            // A file that cannot be read for the moment is not taken as empty, which a save would overwrite.
            using (File.Open(Path.Combine(_configHome, "Velsatec/EasiQuizManager/UserSetup.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Throws<IOException>(() => _manager.GetClassInfos());
            }
        }

        [Fact]
        public void ClassNamesListsTheSavedClassesMostRecentFirst()
        {
            Assert.Empty(_manager.ClassNames);
            _manager.Setup("Class 1", Clients("1"));
            _manager.Setup("Class 2", Clients("2"));

            Assert.Equal(new[] { "Class 2", "Class 1" }, _manager.ClassNames);
        }

        [Fact]
        public void LoadGivesTheClassClientsWithTheirNamesAndAnEmptyListForAnUnknownClass()
        {
            _manager.Setup("Class 1", Clients("1", "2"));

            var clients = _manager.Load("Class 1");
            Assert.Equal(new[] { "1", "2" }, clients.Select(c => c.Id));
            Assert.Equal(new[] { "Student 1", "Student 2" }, clients.Select(c => c.UserName));
            Assert.Empty(_manager.Load("Class 9"));
        }

        [Fact]
        public void RemoveClassInfoRemovesOnlyThatClass()
        {
            _manager.Setup("Class 1", Clients("1"));
            _manager.Setup("Class 2", Clients("2"));

            _manager.RemoveClassInfo("Class 2");

            Assert.Equal(new[] { "Class 1" }, _manager.ClassNames);
        }

        [Fact]
        public void AFileThatIsNotJsonGivesNoClasses()
        {
            _manager.Setup("Class 1", Clients("1"));
            File.WriteAllText(Path.Combine(_configHome, "Velsatec/EasiQuizManager/UserSetup.txt"), "{ not json");

            Assert.Empty(_manager.GetClassInfos());
        }
    }
}
