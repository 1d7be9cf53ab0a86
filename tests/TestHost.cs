using System;
using System.Reflection;

//The test host gives its base folder without the trailing separator that a started program's has:
//the code builds its paths as BaseDirectory + "Resource/...", so the tests give it the program's form.
static class TestHost
{
	public static void ProgramBase()
	{
		AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
		setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
	}
}
