using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Gran on its own objects, and the app catalogue.
public class ComponentTests : IDisposable
{
	public ComponentTests()
	{
		EngineHost.Echo = false;
		EngineHost.Reset(Directory.CreateTempSubdirectory("component-test").FullName);
	}

	public void Dispose() => Assert.Empty(EngineHost.Errors);

	static GameObject Obj(Vector3 at, params Type[] parts)
	{
		var g = new GameObject("Obj", parts);
		g.transform.position = at;
		return g;
	}

	// Gran: after a frame both hands' IK goals are at the hand object and the gaze 2 units before the look object.
	[Fact]
	public void GranHoldsHandsAndGaze()
	{
		var gran = Obj(Vector3.zero, typeof(Animator), typeof(Gran)).GetComponent<Gran>();
		gran.animator = Obj(Vector3.zero, typeof(Animator)).GetComponent<Animator>();
		gran.rightHandObj = Obj(new Vector3(1, 2, 3)).transform;
		gran.rightHandObj.rotation = Quaternion.Euler(0, 90, 0);
		gran.lookObj = Obj(new Vector3(4, 5, 6)).transform;
		EngineHost.Frame();
		var anim = gran.GetComponent<Animator>();
		Assert.Same(anim, gran.animator);
		foreach (var goal in new[] { AvatarIKGoal.RightHand, AvatarIKGoal.LeftHand })
		{
			Assert.Equal(new Vector3(1, 2, 3), anim.GetIKPosition(goal));
			Assert.Equal(Quaternion.Euler(0, 90, 0), anim.GetIKRotation(goal));
			Assert.Equal(1f, anim.GetIKPositionWeight(goal));
			Assert.Equal(1f, anim.GetIKRotationWeight(goal));
		}
		Assert.Equal(new Vector3(4, 5, 4), anim.LookAtPosition);
		Assert.Equal(1f, anim.LookAtWeight);
	}

	// The non-pro catalogue (identity, five diamond packs and the doubler); the pro build has none.
	[Fact]
	public void AppCatalogue()
	{
		try
		{
			App.Initialize();
			Assert.All(new[] { App.Name, App.SystemName, App.BundleID, App.EvbebexURL }, Assert.NotEmpty);
			Assert.Equal(new[] { "diamonds0", "diamonds1", "diamonds2", "diamonds3", "diamonds4", "doubler" }.Select(s => App.BundleID + "." + s), App.IAPProducts.Select(p => p.iOSID));
			Assert.Equal(new[] { 2, 5, 10, 20, 50, 5 }, App.IAPProducts.Select(p => p.PriceTier));
			Assert.Equal(Enumerable.Repeat(ProductType.Consumable, 5).Append(ProductType.NonConsumable), App.IAPProducts.Select(p => p.Type));
			Settings.IsPro = true;
			App.Initialize();
			Assert.Equal("", App.Name);
			Assert.Equal("", App.SystemName);
			Assert.Empty(App.IAPProducts);
		}
		finally
		{
			Settings.IsPro = false;
			App.Initialize();
		}
	}
}

// On the built scene: the scene's own components.
public class SceneComponentTests : GameTest
{
	// BallReflection mirrors the torso's height below the floor (clamped); the torso's BallCollision runs on tagged hits.
	[Fact]
	public void BallReflectionAndCollision()
	{
		var mirror = UnityEngine.Object.FindObjectOfType<BallReflection>();
		var torso = Game.Torso;
		torso.position = new Vector3(2, 0, 3);
		Run("frames 1");
		Assert.Equal(new Vector3(2, -1.72f, 3), mirror.transform.position);
		torso.position = new Vector3(0, -1, 0);
		Run("frames 1");
		Assert.Equal(-1.091f, mirror.transform.position.y, 4);
		torso.position = new Vector3(0, 5, 0);
		Run("frames 1");
		Assert.Equal(-6.72f, mirror.transform.position.y, 4);
		torso.gameObject.SetActive(true);
		torso.GetComponent<Collider>().enabled = true;
		torso.isKinematic = false;
		foreach (var tag in new[] { "Post", "Court", "Boards" })
		{
			var floor = new GameObject("Floor", typeof(BoxCollider));
			floor.transform.position = new Vector3(0, 4.2f, 0);
			floor.tag = tag;
			torso.position = new Vector3(0, 5.5f, 0);
			torso.velocity = new Vector3(0, -5, 0);
			Run("frames 4");
			Assert.True(torso.position.y > 5.19f);
			UnityEngine.Object.DestroyImmediate(floor);
		}
	}

	// FormatNames prints the inspector lists: every 11th last name, the first names without numbers.
	[Fact]
	public void FormatNamesPrintsLists()
	{
		var names = UnityEngine.Object.FindObjectOfType<FormatNames>();
		void Set(string field, string value) => typeof(FormatNames).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(names, value);
		Set("LastNames", string.Join(",", Enumerable.Range(0, 23).Select(i => "L" + i)));
		Set("FirstNames", "Ann,12,Bob,3.5");
		Set("FirstNamesFemale", "7,Cat,Dee");
		names.Start();
		Assert.Equal(new[] { "\"L0\",\"L11\",\"L22\"", "\"Ann\",\"Bob\"", "\"Cat\",\"Dee\"" }, EngineHost.Logs.TakeLast(3));
	}

	// NewBehaviourScript on the hammer: a contact keeps its impulse and a strong hit sounds; leaving resets it.
	[Fact]
	public void HammerContactImpulseAndHitSound()
	{
		var hammer = Game.Hammer;
		Assert.NotNull(hammer.GetComponent<NewBehaviourScript>());
		hammer.gameObject.SetActive(true);
		var rock = new GameObject("Rock", typeof(BoxCollider));
		rock.transform.position = new Vector3(0, -0.7f, 1);
		rock.GetComponent<BoxCollider>().size = new Vector3(4, 1, 4);
		int played = Game.TapSource.PlayedClips.Count;
		void Drop(float speed)
		{
			hammer.position = new Vector3(0, 0, 1);
			hammer.velocity = Vector3.down * speed;
			// One physics step a frame, until the contact begins.
			for (int i = 0; i < 5 && NewBehaviourScript.Imp == Vector3.zero; i++) EngineHost.Frame(0.02f);
		}
		Drop(12);
		Assert.Equal(played + 1, Game.TapSource.PlayedClips.Count);
		Assert.True(NewBehaviourScript.Imp.y > 1);
		hammer.position = new Vector3(0, 5, 1);
		hammer.velocity = Vector3.zero;
		Run("frames 2");
		Assert.Equal(Vector3.zero, NewBehaviourScript.Imp);
		Drop(1);
		Assert.Equal(played + 1, Game.TapSource.PlayedClips.Count);
		Assert.True(NewBehaviourScript.Imp.y > 0);
		// The torso falls with gravity less the hammer script's counter-force.
		var torso = Game.Torso;
		torso.gameObject.SetActive(true);
		torso.isKinematic = false;
		(torso.position, torso.velocity) = (new Vector3(0, 50, 0), Vector3.zero);
		EngineHost.Frame(0.02f);
		Assert.Equal(-9.81f * 0.02f * 0.98f, torso.velocity.y, 4);
	}
}
