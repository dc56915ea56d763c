// The device's side of the program, from its start: the boot's data check against the server played on this machine
// (PROJECT3D_SERVER, EngineLoop.ServerPath), the story notices.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

public class DeviceTests
{
	// The boot asks the server for the digest of its data set under the loading gauge, keeps the answer on the device
	// and shows the title; the server holds nothing (no data newer than none): the digest of no bytes. A kept answer cut
	// short is written whole at the next start.
	[Fact]
	public void BootChecksTheDataUnderTheGaugeThenShowsTheTitle()
	{
		string server = EngineLoop.ServerPath;
		EngineLoop.ServerPath = Directory.CreateTempSubdirectory("Project3D").FullName;
		try {
			Host.BuildScene();
			EngineLoop.Step();
			bool gauge = false;
			Assert.True(Play.StepUntil(() => { gauge |= Host.Gauge == 100; return Host.Phase == 6; }));
			Assert.True(gauge);
			byte[] none = MD5.HashData(new byte[0]);
			string kept = Assert.Single(Directory.GetFiles(Application.persistentDataPath), f => File.ReadAllBytes(f).SequenceEqual(none));
			// Cut short on the device, the answer is written whole at the next start.
			File.WriteAllBytes(kept, none[..8]);
			Host.BuildScene();
			EngineLoop.Step();
			Assert.True(Play.StepUntil(() => Host.Phase == 6));
			Assert.Equal(none, File.ReadAllBytes(kept));
		} finally {
			EngineLoop.ServerPath = server;
		}
	}

	// The new game's opening message asks for a story notice (%c no735) once: the frame hands it to the device's reminders
	// (FirebaseMessaging.almOff/almOn; off Android there is no plug-in, and almOn says so).
	[Fact]
	public void TheStoryNoticeIsHandedToTheReminders()
	{
		var log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try {
			Play.NewGame();
			Assert.True(Play.StepUntil(() => log.ToString().Contains("FirebaseMessaging.almOn")));
			EngineLoop.Step(30);
		} finally {
			Console.SetOut(stdout);
		}
		Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("FirebaseMessaging.almOn"));
		Assert.Equal(0, gameSystem.story_notify_cnt);
		Assert.Empty(EngineLoop.Errors);
	}
}
