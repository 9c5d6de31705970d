using System.Data.SQLite;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Reads a workflow script, an SQLite database file.
    /// </summary>
    public class DBWorkflowDataAccess
    {
        /// <summary>
        /// Sets the template's NAVersion from the script's Information table (key in the first column,
        /// value in the second). A missing file or table throws.
        /// </summary>
        public void GetWorkflowTemplateInformation(string workflowScript, ref WorkflowDBInformation template, bool readAll)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + workflowScript + "; Read Only=true; "))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "select * from Information";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (reader.GetValue(0).ToString() == "NAVersion")
                            {
                                template.NAVersion = reader.GetValue(1).ToString();
                            }
                        }
                    }
                }
            }
        }
    }
}
