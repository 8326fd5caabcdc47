/*
 * Opens OLE DB connections to the spreadsheet file given at construction, and the inherited
 * OleDbDatabase helpers reach that file through the overridden GetConnection.
 */
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace GALRIVAN.Databases
{
	public class ExcelDatabase : OleDbDatabase
	{
		private bool header = true;
		private string fileName = "";

		public bool Header{
			set{header = value;}
			get{return header;}
		}

		public ExcelDatabase(string fileName)
		{
			this.fileName = fileName;
		}

		public override IDbConnection GetConnection()
		{
			string cnString = "Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Data Source='{0}';"
				+ "Extended Properties='Excel 8.0;HDR=" + (header? "Yes" : "No") + "';";

			cnString = string.Format(cnString, fileName);

			DbConnection objCon = new OleDbConnection(cnString);
			objCon.Open();
			return objCon;
		}
	}
}
