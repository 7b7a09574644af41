/*
 * Builds a table of candidate mission filenames with their 32-bit name ids and reports which names
 * share an id with one mission's names. The constructor fills the parallel lists filenames and
 * nameIds, index for index, with names for the given sides and missions 0 to 999, hashing each
 * through NameGenerator.getNameId. checkMission produces the fifteen extended names of one
 * mission, looks each id up in nameIds, drops the name's own entry and formats the remaining
 * matches as a text report. NameGenerator folds an uppercased name into one id four characters at
 * a time.
 */
namespace CnCMissionNameChecker.domain {
    using System;
    using System.Collections.Generic;
    using System.Text;

    internal class NamesList {
        /// <summary>
        /// filenames[i] and nameIds[i] describe the same name; checkMission relies on that pairing
        /// to turn an id match back into a filename.
        /// </summary>
        private List<string> filenames;
        private List<uint> nameIds;
        private bool includeBin;

        /// <summary>
        /// Side letter, mission number padded to at least two digits, then two suffix letters, e.g.
        /// "SCG07WC".
        /// </summary>
        public const string namepattern = "SC{0}{1:00}{2}{3}";

        private const string suffix_ini = ".ini";
        private const string suffix_bin = ".bin";

        /// <summary>
        /// Entry count is sides × 1000 × 15 when extended names are included, or sides × 1000 with
        /// only the EA name, doubled by includeBin; the Gui passes false, false, so three sides
        /// give 45,000 entries.
        /// </summary>
        public NamesList(bool ignoreExtended, bool includeBin, List<int> sidesToShow) {
            this.includeBin = includeBin;
            filenames = new List<string>();
            nameIds = new List<uint>();

            foreach (int side in sidesToShow) {
                for (int missionNumber = 0; missionNumber < 1000; missionNumber++) {
                    if (ignoreExtended) {
                        this.addName(side, missionNumber, filenames, nameIds, 0, 0);
                    } else {
                        this.addNames(side, missionNumber, filenames, nameIds);
                    }
                }
            }
        }

        /// <summary>
        /// add all names for extended missions
        /// </summary>
        /// <param name="side"></param>
        /// <param name="missionNumber"></param>
        protected void addNames(int side, int missionNumber, List<string> namesList, List<uint> idsList) {
            // Fifteen names per mission in this order: E with A to E, then W with A to E, then X
            // with A to E; checkMission reports in the same order.
            for (int suffix1 = 0; suffix1 < 3; suffix1++) {
                for (int suffix2 = 0; suffix2 < 5; suffix2++) {
                    this.addName(side, missionNumber, namesList, idsList, suffix1, suffix2);
                }
            }
        }

        /// <summary>
        /// add plain mission name
        /// </summary>
        protected void addName(int side, int missionNumber, List<string> namesList, List<uint> idsList, int suffix1, int suffix2) {
            string name1 = GenerateName(side, missionNumber, suffix1, suffix2, false);

            string name1_ini = name1 + suffix_ini;
            namesList.Add(name1_ini);
            // The id is taken over the full name with extension, so the ".ini" and ".bin" forms of
            // one name get different ids.
            idsList.Add(NameGenerator.getNameId(name1_ini));

            if (this.includeBin) {
                string name2_bin = name1 + suffix_bin;
                namesList.Add(name2_bin);
                idsList.Add(NameGenerator.getNameId(name2_bin));
            }
        }

        public string checkMission(int side, int missionNumber, bool showFullConflictList) {
            List<string> suggestedFiles = new List<string>(5);
            List<uint> suggestedIds = new List<uint>(5);

            this.addNames(side, missionNumber, suggestedFiles, suggestedIds);
            // -1 means none; when the loop stops at the first conflict, lastOkSuggestion is the
            // name just before it.
            int lastOkSuggestion = -1;
            int firstConflictingSuggestion = -1;
            List<List<int>> allSuggestionsConflicts = new List<List<int>>();
            List<int> firstConflictList = new List<int>();

            for (int i = 0; i < suggestedFiles.Count; i++) {
                string suggestedName = suggestedFiles[i];
                uint suggestedId = suggestedIds[i];
                // Every table position sharing the id, which includes the name's own position when
                // its side is in the table.
                List<int> conflictList = this.findAllIndexesOf(this.nameIds, suggestedId);
                int suggestionIndex = this.filenames.IndexOf(suggestedName);
                // Removing its own position leaves only other names; if the side is not in the
                // table, IndexOf gives -1 and nothing is removed.
                conflictList.Remove(suggestionIndex);

                if (showFullConflictList) {
                    allSuggestionsConflicts.Add(conflictList);
                }

                // In full-list mode all fifteen names are checked, so firstConflictingSuggestion
                // ends on the last conflicting index and is only compared with -1 below.
                if (conflictList.Count == 0) {
                    // no conflict found, all ok up to this name
                    lastOkSuggestion = i;
                } else {
                    // first conflict found, stop checking further
                    firstConflictingSuggestion = i;
                    firstConflictList = conflictList;

                    if (!showFullConflictList) {
                        break;
                    }
                }
            }

            StringBuilder sb = new StringBuilder("Mission:");
            // The header shows the name without suffix letters, e.g. "SCG07".
            sb.Append(this.GenerateName(side, missionNumber, 0, 0, true));
            sb.Append("\nStatus: ");

            if (firstConflictingSuggestion == -1) {
                sb.Append("No Conflicts found.\nThis number is 100% usable.");
            } else {
                if (showFullConflictList) {
                    sb.Append("Conflicts found.\n");
                    for (int i = 0; i < suggestedFiles.Count; i++) {
                        List<int> currentConflicts = allSuggestionsConflicts[i];
                        sb.Append("Conflicts for ");
                        sb.Append(suggestedFiles[i]);
                        sb.Append(": ");
                        foreach (int currentConflict in currentConflicts) {
                            sb.Append(this.filenames[currentConflict]);
                            sb.Append(" ");
                        }
                        sb.Remove(sb.Length - 1, 1);
                        sb.Append("\n");
                    }
                } else {
                    // The loop stopped at the first conflict, so lastOkSuggestion -1 means name 0
                    // already conflicts.
                    if (lastOkSuggestion == -1) {
                        sb.Append("Conflict.\n\nFilenames conflicting with \"");
                        sb.Append(suggestedFiles[0]);
                        sb.Append("\":\n");
                    } else {
                        // Example: if names 0 to 3 are free and name 4 conflicts, the report says
                        // usable up to suggestedFiles[3] and lists the conflicts of
                        // suggestedFiles[4].
                        sb.Append("Partial success.\nThis number is safely usable up to \"");
                        sb.Append(suggestedFiles[lastOkSuggestion]);
                        sb.Append("\".\nFilenames conflicting with \"");
                        sb.Append(suggestedFiles[firstConflictingSuggestion]);
                        sb.Append("\":\n");
                    }

                    foreach (int confIdx in firstConflictList) {
                        sb.Append(this.filenames[confIdx]);
                        sb.Append("\n");
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// GenerateName
        /// </summary>
        /// <param name="side">g,b,c,j,m (0..4)</param>
        /// <param name="missionNumber">0-999</param>
        /// <param name="suffix1">(e)xt,win(X/W),loss(X/L)</param>
        /// <param name="suffix2">a,b,c,d,e for A,B,C,D,E</param>
        /// <returns>uppercase mission name without extension</returns>
        public string GenerateName(int side, int missionNumber, int suffix1, int suffix2, bool noSuffix) {
            char sideInitial, suffixletter1, suffixletter2;

            // Any side other than 0 to 3 maps to M; likewise suffix1 other than 0 or 1 gives X and
            // suffix2 other than 0 to 3 gives E.
            switch (side) {
                case 0:
                    sideInitial = 'G';
                    break;
                case 1:
                    sideInitial = 'B';
                    break;
                case 2:
                    sideInitial = 'C';
                    break;
                case 3:
                    sideInitial = 'J';
                    break;
                default:
                    sideInitial = 'M';
                    break;
            }

            switch (suffix1) {
                case 0:
                    suffixletter1 = 'E';
                    break;
                case 1:
                    suffixletter1 = 'W';
                    break;
                default:
                    suffixletter1 = 'X';
                    break;
            }

            switch (suffix2) {
                case 0:
                    suffixletter2 = 'A';
                    break;
                case 1:
                    suffixletter2 = 'B';
                    break;
                case 2:
                    suffixletter2 = 'C';
                    break;
                case 3:
                    suffixletter2 = 'D';
                    break;
                default:
                    suffixletter2 = 'E';
                    break;
            }

            // With noSuffix both suffix slots are formatted as empty strings and the suffix
            // arguments are ignored.
            if (noSuffix) {
                return String.Format(namepattern, sideInitial, missionNumber, "", "").ToUpper();
            } else {
                // Example: side 0, mission 7, suffix1 1, suffix2 2 gives "SCG07WC"; mission 123
                // gives "SCG123WC".
                return String.Format(namepattern, sideInitial, missionNumber, suffixletter1, suffixletter2).ToUpper();
            }
        }

        /// <summary>
        /// returns indexes of all items that match a certain value
        /// </summary>
        protected List<int> findAllIndexesOf<T>(List<T> filterList, T testvalue) {
            List<int> result = new List<int>();
            // A linear scan over the whole table, run once for each of the fifteen names checked.
            for (int i = 0; i < filterList.Count; i++) {
                if (filterList[i].Equals(testvalue)) {
                    result.Add(i);
                }
            }
            return result;
        }

        public List<string> getNames() {
            return filenames;
        }
    }

    class NameGenerator {
        /// <summary>
        /// Uppercasing first gives names that differ only in letter case the same id.
        /// </summary>
        public static uint getNameId(string name) {
            name = name.ToUpper();

            int pos = 0;
            uint id = 0;
            int len = name.Length;

            while (pos < len) {
                uint word = 0;

                // Packs the next four characters into one word with the first in the lowest byte;
                // the shift still runs past the end, so missing characters count as zero. Example:
                // "AB" gives word 0x4241.
                for (int j = 0; j < 4; j++) {
                    word >>= 8;
                    if (pos < len)
                        word += ((uint)name[pos] << 24);
                    pos++;
                }

                // Rotates the running id left by one bit and adds the word, wrapping at 32 bits in
                // an unchecked context; a single-word name such as "AB" gives id 0x4241.
                id = ((id << 1) | (id >> 31)) + word;
            }

            // result masked to 32 bits
            return id;
        }

        public static string getNameIdHexString(string name) {
            // X4 gives at least four uppercase hex digits and PadLeft fills to eight, e.g. 0x4241
            // becomes "00004241".
            return getNameId(name).ToString("X4").PadLeft(8, '0');
        }
    }
}
