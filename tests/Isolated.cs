using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VH.Tests
{
	/// <summary>
	/// Runs a test body in a fresh AppDomain, so every static of the program starts anew, as on a
	/// new start. The save folder is emptied first unless a later start is to find it.
	/// Bodies are lambdas that capture nothing.
	/// </summary>
	public static class Isolated
	{
		public static void Run(CrossAppDomainDelegate body, bool keepSaveFolder = false)
		{
			string save = SavePath.Path;
			if (!keepSaveFolder && Directory.Exists(save)) Directory.Delete(save, true);
			var domain = AppDomain.CreateDomain("test", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.SetData("body", body);
				domain.DoCallBack(Execute);
				if (domain.GetData("failure") is string failure) throw new Xunit.Sdk.XunitException(failure);
			}
			finally { AppDomain.Unload(domain); }
		}

		static void Execute()
		{
			try { ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("body"))(); }
			catch (Exception e) { AppDomain.CurrentDomain.SetData("failure", e.ToString()); }
		}
	}
}
