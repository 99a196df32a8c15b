using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using MELMEREN.GAC;
using Xunit;

namespace MELMEREN.Tests
{
	// 021 finds framework assemblies for the references of a project and the object browser.
	// Under Mono there are no registry entries, so the lookup must come from Mono's framework
	// folder and GAC. The object browser's tree (024) waits on the code completion model (017).
	public class ObjectBrowserTests
	{
		[Fact]
		public void FrameworkAssemblyIsFoundInMonosFolders()
		{
			AssemblyName name = AssemblyLocations.InstanceFramework.FindAssembly("System.Xml", 4);
			Assert.NotNull(name);
			Assert.Equal("System.Xml", name.Name);
			Assert.Equal(4, name.Version.Major);
			Assert.True(File.Exists(XAssemblyUtility.GetAssemblyPath(name)));
			Assert.NotNull(AssemblyLocations.InstanceFramework.FindAssembly("mscorlib"));
			Assert.Null(AssemblyLocations.InstanceFramework.FindAssembly("No.Such.Assembly.Anywhere"));
		}

		[Fact]
		public void LocationsAddedLastAreSearchedAfterThePresentOnes()
		{
			string root = Path.Combine(Path.GetTempPath(), "gac-order-" + Guid.NewGuid().ToString("N"));
			string first = Directory.CreateDirectory(Path.Combine(root, "first")).FullName;
			string last = Directory.CreateDirectory(Path.Combine(root, "last")).FullName;
			try
			{
				AssemblyLocations locations = AssemblyLocations.InstanceCompactFramework;
				locations.AddAssemblyLocation(new StringCollection { first }, PosType.First);
				locations.AddAssemblyLocation(new StringCollection { last, Path.Combine(root, "missing") }, PosType.Last);
				Assert.Equal(first, locations.Locations[0]);
				Assert.Equal(last, locations.Locations[locations.Locations.Count - 1]);
				Assert.False(locations.Locations.Contains(Path.Combine(root, "missing")));

				// An assembly in the folder added last is found there.
				File.Copy(typeof(AssemblyLocations).Assembly.Location, Path.Combine(last, "MELMEREN.dll"));
				AssemblyName found = locations.FindAssembly("MELMEREN");
				Assert.NotNull(found);
				Assert.Equal(Path.Combine(last, "MELMEREN.dll"), XAssemblyUtility.GetAssemblyPath(found));
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}
	}
}
