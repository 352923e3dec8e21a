/*
 * Generates species names from five syllable indices into the tables of SpeciesNameLibrary. The
 * library's Initialise must fill those tables from text files before names are rolled or printed.
 * ToString joins two syllables into a family word and three into a species word. The mutate
 * methods return a copy with one syllable re-rolled, so related species can share most of a name.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Speciation
{
    public struct SpeciesName
    {
        /// <summary>
        /// Each index is valid only for its own table: syllable1 for familyStart, syllable2 for
        /// familyEnd, and so on through syllable5 for specEnd.
        /// </summary>
        public int syllable1;
        public int syllable2;
        public int syllable3;
        public int syllable4;
        public int syllable5;

        public override string ToString()
        {
            // Produces two words: familyStart+familyEnd, then a space, then
            // specStart+specMid+specEnd.
            return (SpeciesNameLibrary.familyStart[syllable1] + SpeciesNameLibrary.familyEnd[syllable2]) +
                   " " +
                   (SpeciesNameLibrary.specStart[syllable3] + SpeciesNameLibrary.specMid[syllable4] +
                    SpeciesNameLibrary.specEnd[syllable5]);
        }

        public SpeciesName MutateName()
        {
            var outputName = new SpeciesName();

            // Chooses which syllable to re-roll. The new value is drawn from that syllable's full
            // table, so it can equal the old one and leave the name unchanged.
            var syllableToSet = GameRandom.Next(5);

            outputName.syllable1 = this.syllable1;
            outputName.syllable2 = this.syllable2;
            outputName.syllable3 = this.syllable3;
            outputName.syllable4 = this.syllable4;
            outputName.syllable5 = this.syllable5;

            switch (syllableToSet)
            {
                case 0:
                    outputName.syllable1 = GameRandom.Next(SpeciesNameLibrary.familyStart.Length);
                    break;
                case 1:
                    outputName.syllable2 = GameRandom.Next(SpeciesNameLibrary.familyEnd.Length);
                    break;
                case 2:
                    outputName.syllable3 = GameRandom.Next(SpeciesNameLibrary.specStart.Length);
                    break;
                case 3:
                    outputName.syllable4 = GameRandom.Next(SpeciesNameLibrary.specMid.Length);
                    break;
                case 4:
                    outputName.syllable5 = GameRandom.Next(SpeciesNameLibrary.specEnd.Length);
                    break;
            }

            return outputName;
        }

        public SpeciesName MutateName(int syllable)
        {
            var outputName = new SpeciesName();

            outputName.syllable1 = this.syllable1;
            outputName.syllable2 = this.syllable2;
            outputName.syllable3 = this.syllable3;
            outputName.syllable4 = this.syllable4;
            outputName.syllable5 = this.syllable5;

            // Any syllable argument outside 0–4 matches no case and returns an unchanged copy.
            switch (syllable)
            {
                case 0:
                    outputName.syllable1 = GameRandom.Next(SpeciesNameLibrary.familyStart.Length);
                    break;
                case 1:
                    outputName.syllable2 = GameRandom.Next(SpeciesNameLibrary.familyEnd.Length);
                    break;
                case 2:
                    outputName.syllable3 = GameRandom.Next(SpeciesNameLibrary.specStart.Length);
                    break;
                case 3:
                    outputName.syllable4 = GameRandom.Next(SpeciesNameLibrary.specMid.Length);
                    break;
                case 4:
                    outputName.syllable5 = GameRandom.Next(SpeciesNameLibrary.specEnd.Length);
                    break;
            }

            return outputName;
        }

        public static SpeciesName GetRandomName()
        {
            var outputName = new SpeciesName();

            outputName.syllable1 = GameRandom.Next(SpeciesNameLibrary.familyStart.Length);
            outputName.syllable2 = GameRandom.Next(SpeciesNameLibrary.familyEnd.Length);
            outputName.syllable3 = GameRandom.Next(SpeciesNameLibrary.specStart.Length);
            outputName.syllable4 = GameRandom.Next(SpeciesNameLibrary.specMid.Length);
            outputName.syllable5 = GameRandom.Next(SpeciesNameLibrary.specEnd.Length);

            return outputName;
        }
    }


    public static class SpeciesNameLibrary
    {
        static SpeciesNameLibrary()
        {
            // familyEnd and specMid start as the five vowels. Initialise later replaces familyEnd
            // but never specMid, so the middle species syllable stays a vowel.
            familyEnd = new string[] { "a", "e", "i", "o", "u" };
            specMid = new string[] { "a", "e", "i", "o", "u" };
        }

        public static string[] familyStart;
        public static string[] familyEnd;

        public static string[] specStart;
        public static string[] specMid;
        public static string[] specEnd;

        /// <summary>
        /// Must run before any name is rolled or printed. familyStart, specStart and specEnd are
        /// null until it does.
        /// </summary>
        public static void Initialise()
        {
            string line = "";

            StreamReader fileRead;

            // The path is taken from the program's folder, wherever the game is started from.
            fileRead = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\Libraries\\syllableDictionary1.txt"));
            line = fileRead.ReadToEnd();

            // Lines may end in CRLF or LF, and a trailing newline adds no empty syllable.
            familyStart = line.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            fileRead.Close();

            fileRead = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\Libraries\\syllableDictionary2.txt"));
            line = fileRead.ReadToEnd();

            familyEnd = line.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            fileRead.Close();

            fileRead = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\Libraries\\syllableDictionary3.txt"));
            line = fileRead.ReadToEnd();

            specStart = line.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            fileRead.Close();

            fileRead = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\Libraries\\syllableDictionary4.txt"));
            line = fileRead.ReadToEnd();

            // The fourth file fills specEnd, not specMid.
            specEnd = line.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            fileRead.Close();
        }
    }

}
