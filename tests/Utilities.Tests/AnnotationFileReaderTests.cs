/*
 * Tests AnnotationFileReader against a small SQLite file built in a temporary folder for each
 * test. They cover reading a whole table with its column names, narrowing rows with a SQL clause,
 * filling a dictionary from the Information table, and a missing table throwing SQLiteException.
 * The helpers build the database and drain a reader into comma-joined row strings.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace Utilities.Tests
{
    public class AnnotationFileReaderTests
    {
        /// <summary>
        /// Creates an annotation database with a Probes table of three rows and an Information table.
        /// </summary>
        internal static string CreateDatabase(string folder, string name, params string[] sql)
        {
            string file = Path.Combine(folder, name);
            // Opening a SQLite connection to a path that doesn't exist creates the file, so the
            // statements below build the database from nothing.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                // The statements run in the order given, each in its own command, so a table's
                // create statement must come before its inserts.
                foreach (string statement in sql)
                {
                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = statement;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            // The connection is disposed before the path is returned, so the file is closed when a
            // reader opens it.
            return file;
        }

        private static string CreateAnnotationFile(TempFolder folder)
        {
            // Information has a third column, Extra; the second test expects only the first two to
            // be used, as key and value, giving a dictionary of exactly two entries.
            return CreateDatabase(folder.Path, "annot.db",
                "create table Probes (ProbeSetID text, Chromosome integer)",
                "insert into Probes values ('P1', 1), ('P2', 24), ('P3', 24)",
                "create table Information (Key text, Value text, Extra text)",
                "insert into Information values ('Genome', 'hg19', 'a'), ('Build', '36', 'b')");
        }

        private static List<string> ReadAll(AnnotationFileReader reader)
        {
            List<string> rows = new List<string>();
            // The reader is forward-only: MoveNext advances until it returns false, and Current
            // holds the row's values, joined here as, for example, "P1,1".
            while (reader.MoveNext())
            {
                rows.Add(string.Join(",", reader.Current));
            }
            return rows;
        }

        [Fact]
        public void WholeTableIsReadWithItsColumns()
        {
            using (TempFolder folder = new TempFolder())
            using (AnnotationFileReader reader = new AnnotationFileReader(CreateAnnotationFile(folder), "Probes"))
            {
                Assert.Equal(new[] { "ProbeSetID", "Chromosome" }, reader.Columns);
                Assert.Equal(new[] { "P1,1", "P2,24", "P3,24" }, ReadAll(reader));
                // Rewinding is not supported, so a second pass needs a new reader.
                Assert.Throws<NotSupportedException>(() => reader.Reset());
            }
        }

        [Fact]
        public void FilteredRowsAndInformationTableAreRead()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = CreateAnnotationFile(folder);
                // The third argument is a clause such as "where Chromosome = 24"; it keeps P2 and
                // P3, in insertion order.
                using (AnnotationFileReader reader = new AnnotationFileReader(file, "Probes", "where Chromosome = 24"))
                {
                    Assert.Equal(new[] { "P2,24", "P3,24" }, ReadAll(reader));
                }

                Dictionary<string, string> information;
                using (AnnotationFileReader reader = new AnnotationFileReader(file, "Probes", "where ProbeSetID = 'P1'", out information))
                {
                    Assert.Equal(new[] { "P1,1" }, ReadAll(reader));
                }
                Assert.Equal("hg19", information["Genome"]);
                Assert.Equal("36", information["Build"]);
                Assert.Equal(2, information.Count);
            }
        }

        [Fact]
        public void MissingTableThrows()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = CreateAnnotationFile(folder);
                Assert.Throws<SQLiteException>(() => new AnnotationFileReader(file, "Missing"));
                // An empty clause still queries the named table, so the missing table throws here
                // as well.
                Assert.Throws<SQLiteException>(() => new AnnotationFileReader(file, "Missing", ""));
            }
        }
    }
}
