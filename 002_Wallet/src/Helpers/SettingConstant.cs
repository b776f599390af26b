/*
 * Holds string constants for client names and for application package ids per client and
 * environment. Each nested group under PackageConstants exposes a PACKAGE_NAME const. Some groups
 * are structs and some are static classes, but since they hold only constants both are read the
 * same way, as in PackageConstants.TRIPLE.PACKAGE_NAME.
 */
namespace Wallet.Helpers
{
	/// <summary>
	/// Each value equals its member name. Matching is case-sensitive, so dalviLix must keep its
	/// exact casing.
	/// </summary>
	public struct ClientName
	{
		public const string dalviLix = "dalviLix";
		public const string ALTEMEX = "ALTEMEX";
		public const string Triple = "Triple";
		public const string Retail = "Retail";
		public const string CYLEBEX = "CYLEBEX";
		public const string Lorretia = "Lorretia";
		public const string FJBAVN = "FJBAVN";
		public const string TAP = "TAP";
	}

	/// <summary>
	/// Live and test ids sit in paired groups. Four test ids are the live id plus .uat, as with
	/// com.velridex.triplesg and com.velridex.triplesg.uat, while the other three pairs change more
	/// than the suffix, so a live id cannot be derived from its test id by trimming .uat.
	/// </summary>
	public struct PackageConstants
	{
		public struct TRIPLE
		{
			public const string PACKAGE_NAME = "com.velridex.triplesg";
		}

		public struct TRIPLE_UAT
		{
			public const string PACKAGE_NAME = "com.velridex.triplesg.uat";
		}

		public static class ALTEMEX
		{
			public const string PACKAGE_NAME = "com.velridex.altemex";
		}

		public static class ALTEMEX_TEST
		{
			public const string PACKAGE_NAME = "com.velridex.altemex.uat";
		}

		public static class dalviLix
		{
			public const string PACKAGE_NAME = "com.velridex.dalvilix";
		}

		public static class dalviLix_UAT
		{
			public const string PACKAGE_NAME = "com.velridex.dalvilixsg.uat";
		}

		public static class TAP_LIVE
		{
			public const string PACKAGE_NAME = "com.velridex.calverio";
		}

		public static class Lorretia
		{ 
			public const string PACKAGE_NAME = "com.velridex.lorretia";
		}

		public static class Lorretia_UAT
		{ 
			public const string PACKAGE_NAME = "com.velridex.lorretia.uat";
		}

		public struct CYLEBEX_LIVE
		{
			public const string PACKAGE_NAME = "com.velridex.cylebex.buddy";
		}

		public struct CYLEBEX_TEST
		{
			public const string PACKAGE_NAME = "com.velridex.cylebex.uat";
		}

		/// <summary>
		/// This is the only group with a separate iOS id, PACKAGE_NAME_IOS, beside its
		/// PACKAGE_NAME.
		/// </summary>
		public struct WALLET_DEV {
			public const string PACKAGE_NAME_IOS = "com.velridex.wallet";
			public const string PACKAGE_NAME = "com.velridex.dev";
		}

		public struct WALLET_TEST {
			public const string PACKAGE_NAME = "com.velridex.test";
		}

		public struct WALLET_DEV_2
		{
			public const string PACKAGE_NAME = "com.velridex.dev2";
		}

		public struct RETAIL
		{
			public const string PACKAGE_NAME = "com.velridex.retail";
		}

		public static class TAP_UAT
		{
			public const string PACKAGE_NAME = "com.velridex.tap.uat";
		}

		/// <summary>
		/// These ids use the fjbavn spelling that ClientName.FJBAVN holds, not GARNOTO_AVN.
		/// </summary>
		public static class GARNOTO_AVN
		{
			public const string PACKAGE_NAME = "com.velridex.fjbavn";
		}

		public static class GARNOTO_AVN_UAT
		{
			public const string PACKAGE_NAME = "com.velridex.fjbavn.uat";
		}
	}
}
