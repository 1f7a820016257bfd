using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Job 15 and 16: the scene components on their own objects, and the app catalogue.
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

	// Job 15, Gran: after a frame both hands' IK goals are at the hand object and the gaze 2 units before the look object.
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

	// Job 15, BallReflection and BallCollision: the reflection mirrors the ball's height below the floor (clamped); a tagged hit runs.
	[Fact]
	public void BallReflectionAndCollision()
	{
		var ball = Obj(new Vector3(2, 0, 3), typeof(Rigidbody), typeof(SphereCollider), typeof(BallCollision));
		var mirror = Obj(Vector3.zero, typeof(BallReflection)).GetComponent<BallReflection>();
		mirror.Target = ball.transform;
		ball.GetComponent<Rigidbody>().isKinematic = true;
		EngineHost.Frame();
		Assert.Equal(new Vector3(2, -1.72f, 3), mirror.transform.position);
		ball.transform.position = new Vector3(0, -1, 0);
		EngineHost.Frame();
		Assert.Equal(-1.091f, mirror.transform.position.y, 4);
		ball.transform.position = new Vector3(0, 5, 0);
		EngineHost.Frame();
		Assert.Equal(-6.72f, mirror.transform.position.y, 4);
		ball.GetComponent<Rigidbody>().isKinematic = false;
		foreach (var tag in new[] { "Post", "Court", "Boards" })
		{
			var floor = Obj(new Vector3(0, 4.2f, 0), typeof(BoxCollider));
			floor.tag = tag;
			ball.transform.position = new Vector3(0, 5, 0);
			ball.GetComponent<Rigidbody>().velocity = Vector3.down * 5;
			for (int i = 0; i < 4; i++) EngineHost.Frame();
			Assert.True(ball.transform.position.y > 4.69f);
			UnityEngine.Object.DestroyImmediate(floor);
		}
	}

	// Job 15, FormatNames: the inspector lists printed: every 11th last name, the first names without numbers.
	[Fact]
	public void FormatNamesPrintsLists()
	{
		var g = new GameObject("Names");
		g.SetActive(false);
		var names = g.AddComponent<FormatNames>();
		void Set(string field, string value) => typeof(FormatNames).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(names, value);
		Set("LastNames", string.Join(",", Enumerable.Range(0, 23).Select(i => "L" + i)));
		Set("FirstNames", "Ann,12,Bob,3.5");
		Set("FirstNamesFemale", "7,Cat,Dee");
		g.SetActive(true);
		EngineHost.Frame();
		Assert.Equal(new[] { "\"L0\",\"L11\",\"L22\"", "\"Ann\",\"Bob\"", "\"Cat\",\"Dee\"" }, EngineHost.Logs.TakeLast(3));
	}

	// Job 16: the non-pro catalogue (identity, five diamond packs and the doubler); the pro build has none.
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

// Job 15, NewBehaviourScript on the built scene's hammer: a contact keeps its impulse and a strong hit sounds; leaving resets it.
public class HammerContactTests : GameTest
{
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
	}
}
