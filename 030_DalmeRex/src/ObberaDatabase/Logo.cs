namespace DalmeRex
{
	public partial class Logo
	{
		private Database m_database;

		// built-in logo: a blank 1x1 bitmap as placeholder
		private static string m_strObberaLogo = "424D3A0000000000000036000000280000000100000001000000010018000000000004000000130B0000130B00000000000000000000FFFFFF00";
	}
}
