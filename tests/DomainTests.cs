namespace CnCMissionNameChecker.Tests {
    using System.Collections.Generic;
    using CnCMissionNameChecker.domain;
    using Xunit;

    public class DomainTests {
        [Theory]
        [InlineData("A", 0x00000041u)]          // zero bytes shift in past the end
        [InlineData("ABCD", 0x44434241u)]       // four characters to a word, first one lowest
        [InlineData("ABCDEFGHI", 0xA19B95D8u)]  // rotate left by one between words, bit 31 wrapping round
        [InlineData("abcdefghi", 0xA19B95D8u)]  // case ignored
        public void GetNameIdPacksAndRotatesWords(string name, uint id) {
            Assert.Equal(id, NameGenerator.getNameId(name));
        }

        [Fact]
        public void GenerateNameSpellsEveryHouseAndSuffix() {
            NamesList names = new NamesList(false, false, new List<int>());

            Assert.Equal("SCG07EA", names.GenerateName(0, 7, 0, 0, false));
            Assert.Equal("SCB07WB", names.GenerateName(1, 7, 1, 1, false));
            Assert.Equal("SCC07XC", names.GenerateName(2, 7, 2, 2, false));
            Assert.Equal("SCJ123ED", names.GenerateName(3, 123, 0, 3, false));
            Assert.Equal("SCM07EE", names.GenerateName(4, 7, 0, 4, false));
            Assert.Equal("SCJ05", names.GenerateName(3, 5, 2, 4, true));
        }

        [Fact]
        public void CheckMissionFindsClashOfNameNotInList() {
            // Only the EA names are built, so SCG100EC.ini is not in the list; SCG200EA.ini is, with
            // the same ID.
            NamesList names = new NamesList(true, false, new List<int> { 0 });

            Assert.Contains("Conflicts for SCG100EC.ini: SCG200EA.ini", names.checkMission(0, 100, true));
            Assert.Contains("safely usable up to \"SCG100EB.ini\".\nFilenames conflicting with \"SCG100EC.ini\":\nSCG200EA.ini", names.checkMission(0, 100, false));
        }
    }
}
