using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// The IDE keeps its options in XUserSettings; the runtime library runs children's
	// animations on XThreads that stop at CheckAbort.
	public class XUtilityServicesTests
	{
		[Fact]
		public void SettingIsWrittenToDiskAndReadBackAfterReload()
		{
			// One key, rewritten by each run (the file is the machine user's), with a value new each run.
			string keyName = "MELMEREN.Tests";
			string fontName = "Courier " + Guid.NewGuid().ToString("N");
			XUserSettings.Storage = XUserSettings.XStorageType.SettingsFile;
			XUserSettings.Key key = XUserSettings.OpenKey(keyName).OpenSubKey(@"Documents\Behavior");
			string changed = null;
			key.KeyValueChanged += (sender, e) => changed = e.Name;
			key.SetValue("FontName", fontName);
			Assert.Equal("FontName", changed);
			Assert.Same(key, XUserSettings.OpenKey(keyName).OpenSubKey("Documents").OpenSubKey("Behavior"));
			key.SetBooleanValue("RemoveErrors", false);
			key.SetInt32Value("Interval", 250);
			var list = new StringCollection();
			list.AddRange(new[] { "/usr/lib/a", "/usr/lib/b" });
			key.SetStringCollectionValue("AssemblyDirectories", list);
			XUserSettings.Save();

			// The file on disk holds the value.
			var document = new XmlDocument();
			document.Load(Path.Combine(XUserSettings.FilePath, "UserSettings.xml"));
			Assert.Contains(keyName, document.OuterXml);

			// Switching the storage away and back drops the tree held in memory, so the key is
			// read again from the file.
			XUserSettings.Storage = XUserSettings.XStorageType.SettingsRegistry;
			XUserSettings.Storage = XUserSettings.XStorageType.SettingsFile;
			XUserSettings.Key reloaded = XUserSettings.OpenKey(keyName).OpenSubKey(@"Documents\Behavior");
			Assert.NotSame(key, reloaded);
			Assert.Equal(250, reloaded.GetInt32Value("Interval", 0));
			Assert.False(reloaded.GetBooleanValue("RemoveErrors", true));
			Assert.Equal(fontName, reloaded.GetValue("FontName"));
			Assert.Equal(new[] { "/usr/lib/a", "/usr/lib/b" }, reloaded.GetStringCollectionValue("AssemblyDirectories", null).Cast<string>());
			Assert.Equal(7, reloaded.GetInt32Value("Missing", 7));
		}

		private sealed class ExitRecordingThread : XThread
		{
			public readonly ManualResetEvent Exited = new ManualResetEvent(false);
			public ExitRecordingThread(XThreadStart start) : base(start, "info") { }
			protected override void OnExitThread() { Exited.Set(); }
		}

		[Fact]
		public void ThreadPausesAndStopsAtCheckAbort()
		{
			int loops = 0;
			var thread = new ExitRecordingThread(self =>
			{
				while (true)
				{
					self.CheckAbort();
					Interlocked.Increment(ref loops);
					Thread.Sleep(1);
				}
			});
			Assert.Equal("info", thread.Info);
			thread.Start();
			Assert.True(thread.Suspend(5000));
			Assert.True(thread.IsSuspended);
			int pausedAt = Volatile.Read(ref loops);
			Thread.Sleep(50);
			Assert.Equal(pausedAt, Volatile.Read(ref loops));

			// Abort wakes the suspended thread, which ends quietly through XThreadAbortException.
			Assert.True(thread.Abort(5000));
			Assert.True(thread.Exited.WaitOne(0));
			Assert.False(thread.Thread.IsAlive);
		}
	}
}
