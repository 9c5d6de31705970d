using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Utilities
{
    /// <summary>
    /// This class is responsible for reading Annotation file as SQLite database.
    /// </summary>
    public class AnnotationFileReader : IEnumerator<Object[]>
    {
        /// <summary>
        /// SQLite connection object.
        /// </summary>
        private SQLiteConnection _connection;

        /// <summary>
        /// SQLite reader object.
        /// </summary>
        private SQLiteDataReader _reader;

        /// <summary>
        /// Current row object.
        /// </summary>
        private object[] _current;


        /// <summary>
        /// Represents array of column names to be fetched from the database
        /// </summary>
        public string[] Columns { get; private set; }

        /// <summary>
        /// This class get annotation database file path and table name as arguments and performs data fetching from db.
        /// </summary>
        /// <param name="databaseFilePath"></param>
        /// <param name="tableName"></param>
        public AnnotationFileReader(string databaseFilePath, string tableName)
        {
            // Connection and reader are held open for the object's lifetime, because rows are
            // streamed through MoveNext and the reader needs the open connection.
            try
            {
                //// Prepare database connection.
                _connection = new SQLiteConnection("Data Source=" +
                                                   databaseFilePath +
                                                   "; Read Only=true; ");
                //// Open database connection.
                _connection.Open();
                //// Prepare query to execute.
                using (SQLiteCommand cmd = _connection.CreateCommand())
                {
                    // The table name is inserted into the SQL text as it stands, so it must be a
                    // valid SQLite identifier.
                    cmd.CommandText = string.Format("select * from {0}",
                                                    tableName);
                    //// Execute query.
                    _reader = cmd.ExecuteReader();
                    //// Get the list of columns from the table.
                    Columns = new string[_reader.FieldCount];
                    for (int i = 0; i < _reader.FieldCount; i++)
                    {
                        Columns[i] = _reader.GetName(i);
                    }
                }
            }
            catch
            {
                //// if connection not closed close it.
                //// Dispose method will close the connection if not closed.
                if (_connection != null)
                {
                    _connection.Close();
                }
                // Rethrow after closing so the caller sees the original failure and no half-built
                // reader escapes.
                throw;
            }
        }

        /// <summary>
        /// This class get annotation database file path and table name with filter as arguments
        /// then performs fetches the data from annotation db file.
        /// </summary>
        /// <param name="databaseFilePath"></param>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <param name="infoTableValues"></param>
        public AnnotationFileReader(string databaseFilePath, string tableName, string filter, out Dictionary<string, string> infoTableValues)
        {
            // Unlike the other constructors, this one reads the Information table first and then
            // replaces _reader with the filtered query's reader, so only the last reader is kept
            // for MoveNext and Dispose.
            try
            {
                //// Prepare database connection.
                _connection = new SQLiteConnection("Data Source=" +
                                                   databaseFilePath +
                                                   "; Read Only=true; ");
                //// Open database connection.
                _connection.Open();
                //// Reads infomation values from table.
                this.GetInformationTableValues(out infoTableValues);
                //// Reads data from table with applying filter.
                this.GetTableData(tableName, filter);
            }
            catch
            {
                //// if connection not closed close it.
                //// Dispose method will close the connection if not closed.
                if (_connection != null)
                {
                    _connection.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// This class get annotation database file path and table name with filter as arguments
        /// then performs fetches the data from annotation db file.
        /// </summary>
        /// <param name="databaseFilePath"></param>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        public AnnotationFileReader(string databaseFilePath, string tableName, string filter)
        {
            try
            {
                //// Prepare database connection.
                _connection = new SQLiteConnection("Data Source=" +
                                                   databaseFilePath +
                                                   "; Read Only=true; ");
                //// Open database connection.
                _connection.Open();
                this.GetTableData(tableName, filter);
            }
            catch
            {
                //// if connection not closed close it.
                //// Dispose method will close the connection if not closed.
                if (_connection != null)
                {
                    _connection.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// This method fetches data from given table and filter values.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void GetTableData(string tableName, string filter)
        {
            //// Prepare query to execute.
            using (SQLiteCommand cmd = _connection.CreateCommand())
            {
                // The filter is appended as raw SQL text after the table name, so it must be a
                // complete clause such as "where Chromosome = 24"; an empty filter reads the whole
                // table.
                cmd.CommandText = string.Format("select * from {0} {1}",
                                                tableName, filter);
                //// Execute query.
                _reader = cmd.ExecuteReader();
                //// Get the list of columns from the table.
                Columns = new string[_reader.FieldCount];
                for (int i = 0; i < _reader.FieldCount; i++)
                {
                    Columns[i] = _reader.GetName(i);
                }
            }
        }

        /// <summary>
        /// This method reads information table values into out parameter
        /// </summary>
        /// <param name="infoTableValues"></param>
        private void GetInformationTableValues(out Dictionary<string, string> infoTableValues)
        {
            //// Prepare query to execute.
            using (SQLiteCommand cmd = _connection.CreateCommand())
            {
                // The Information table is read as key/value pairs from its first two columns; any
                // further columns are ignored.
                cmd.CommandText = string.Format("select * from Information");
                //// Execute query.
                _reader = cmd.ExecuteReader();
                object[] rowValues = null;
                infoTableValues = new Dictionary<string, string>();
                while (_reader.Read())
                {
                    // A fresh two-slot buffer per row, so GetValues fills only the key and value
                    // even if the table is wider.
                    rowValues = new object[2];
                    _reader.GetValues(rowValues);
                    // Dictionary.Add throws on a repeated key, so the Information table must hold
                    // each key once; a null cell throws on ToString.
                    infoTableValues.Add(rowValues[0].ToString(), rowValues[1].ToString());
                }
                _reader.Dispose();

            }
        }

        /// <summary>
        /// current element fetched from the database
        /// </summary>
        public object[] Current
        {
            get { return _current; }
        }

        /// <summary>
        /// This method closes sql connection and dispose object.
        /// </summary>
        public void Dispose()
        {
            // The reader is disposed before the connection it reads from.
            if (_reader != null)
            {
                _reader.Dispose();
                _reader = null;
            }

            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        /// <summary>
        /// current element fetched from the database
        /// </summary>
        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// Moves to next row in the database.
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            //// Reads next row from the database.
            if (_reader.Read())
            {
                //// Prepare buffer.
                _current = new object[Columns.Length];
                //// Read values from row and load to array.
                _reader.GetValues(_current);
                return true;
            }
            // Once this returns false, Current keeps the last row read.
            return false;
        }

        /// <summary>
        /// Resetting the reader is not supported.
        /// </summary>
        public void Reset()
        {
            // A data reader reads forward only, so starting over would need a new query.
            throw new NotSupportedException();
        }
    }

}
