/*
 * Drives the game's combat code on the stub engine and checks weapon timing, bullets, damage,
 * status effects, jobs and spawning against hand-worked numbers. Most tests begin with Play, which
 * enters the Game scene and disables the ScheduledJobs under the control and pattern objects; the
 * others begin with Engine.Reset. Make keeps each new GameObject inactive while init sets its
 * fields, then activates it. Foe, Rock and Arm build on Make, while Shoot and Spawn instantiate
 * through LayerManager. F(n) runs n steps of 0.02 s, so frame counts below convert to seconds at
 * that rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Host;
using Game;
using Game.Data;
using Game.FX;
using Game.Logic.Levels;
using Game.Logic.Objects;
using Game.Logic.Player;
using Game.Logic.UI;
using Game.Logic.Weapons;
using Game.Movement;
using Game.Objects;
using Game.Objects.StatusEffect;
using Game.Procs;
using Game.UI;
using Game.Weaponry;
using Game.Weaponry.AimMods;
using Game.Weaponry.Bullets;
using Game.Weaponry.Casters;
using Game.Weaponry.Triggers;
using Game.Weaponry.Turrets;
using Homing = Game.Weaponry.Bullets.HomingBullet;

namespace Tests
{
	public class CombatTests
	{
		/// <summary>
		/// Fires nothing; each fire call logs the current frame, which Fire advances, so a test
		/// reads the frames a trigger fired on.
		/// </summary>
		public class Recorder : Weapon
		{
			public int frame;
			public List<int> shots = new List<int>();
			public override void fire(Vector3 p) { shots.Add(frame); }
		}

		/// <summary>
		/// Counts every hook call, so tests can check how many times a job started, stepped,
		/// completed and repeated.
		/// </summary>
		public class Probe : ScheduledJob
		{
			public int starts, steps, completes, reps;
			protected override void OnStart() { starts++; }
			protected override void OnStep() { steps++; }
			protected override void OnComplete() { completes++; }
			protected override void OnRepeat() { reps++; }
		}

		// No resistance and double damage while it lasts; each tick burns 1 health.
		class Weaken : HostileObjectStatusEffect
		{
			public int ticks;
			/// <summary>
			/// The FX prefab goes into statusEffect, which onApplied adds to the object the effect
			/// is applied to.
			/// </summary>
			public Weaken(GameObject fx) : base(null, 0.1f, 0.35f) { statusEffect = fx; }
			public override void onApplied(HostileObject h) { addFX(statusEffect, h); }
			public override void onTick(HostileObject h) { ticks++; h.getDamaged(null, 1, false); }
			public override void temperProperty(HostileObject o, HostileObjectTemperedProperty p) { p.damageRatioResist = 0; p.damageMultiplier *= 2; }
		}

		static Vector2 V(float x, float y) { return new Vector2(x, y); }
		static Vector3 P(float x, float y, float z = 0) { return new Vector3(x, y, z); }
		/// <summary>
		/// Runs n engine steps of 0.02 s, so F(50) is one second and F(25) half of one.
		/// </summary>
		static void F(int n) { for (int i = 0; i < n; i++) Engine.Step(0.02f); }
		/// <summary>
		/// Compares the length of the difference against tol, not each component on its own.
		/// </summary>
		static void Near(Vector2 want, Vector2 got, float tol = 0.01f) { Assert.True((want - got).magnitude < tol, "expected " + want + " got " + got); }
		/// <summary>
		/// For example (1, 0) gives -90 and (-1, 0) gives 90, so clockwise turns come out negative.
		/// </summary>
		static float Deg(Vector2 v) { return Mathf.Atan2(-v.x, v.y) * Mathf.Rad2Deg; }   // CCW from up
		/// <summary>
		/// The world direction of the transform's local up, such as (0, -1) after a half turn.
		/// </summary>
		static Vector2 Up(Transform t) { return t.rotation * P(0, 1); }
		static ActiveLevelData Level => Scenes.Get<ActiveLevelData>(Scenes.Control, "_currentLevel");
		/// <summary>
		/// Reads the private static field ME of VanillaFXConatiner by reflection; tests look under
		/// its transform for effects that were spawned.
		/// </summary>
		static Transform Fx => ((Component)typeof(VanillaFXConatiner).GetField("ME", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).transform;
		/// <summary>
		/// Only direct children count, since a Transform enumerates its children alone; a spawned
		/// copy is matched by the prefab name with (Clone) appended.
		/// </summary>
		static int Count(Transform root, string prefab) { return root.Cast<Transform>().Count(t => t.name == prefab + "(Clone)"); }
		static Transform Enemies => Scenes.Layers.enemyEntityLayer;
		static Transform Shots => Scenes.Layers.playerBulletLayer;
		/// <summary>
		/// A new empty list on each call, so no two objects share one list of death procs.
		/// </summary>
		static List<TriggeredEffect> None => new List<TriggeredEffect>();

		// The Game scene with the level's and the patterns' spawners stopped.
		static void Play()
		{
			Kit.EnterGame();
			foreach (var j in Scenes.Control.GetComponentsInChildren<ScheduledJob>().Concat(Scenes.Patterns.GetComponentsInChildren<ScheduledJob>())) j.enabled = false;
		}

		// Built inactive, as a scene holds it, so Awake sees the fields set by init.
		static T Make<T>(Vector3 at, Transform parent, Action<T> init = null, bool body = false) where T : Component
		{
			var g = new GameObject(typeof(T).Name);
			g.SetActive(false);
			// Objects made under the enemy layer get the enemy physics layer; everything else
			// stays on layer 0.
			g.layer = parent == Enemies ? Scenes.EnemyLayer : 0;
			// Parenting without keeping the world position, then setting the world position, puts
			// the object exactly on the given point whatever the parent's own position or scale.
			g.transform.SetParent(parent, false);
			g.transform.position = at;
			// The body and collider come before T, so init can already reach them, as the
			// constraint set inside Rock's init does.
			if (body) { g.AddComponent<Rigidbody2D>(); g.AddComponent<CircleCollider2D>(); }
			T c = g.AddComponent<T>();
			init?.Invoke(c);
			g.SetActive(true);
			return c;
		}

		/// <summary>
		/// An empty child at the parent's origin, which Rock uses as a status FX container.
		/// </summary>
		static Transform Child(Transform parent) { var g = new GameObject("Child"); g.transform.SetParent(parent, false); return g.transform; }
		/// <summary>
		/// An enemy-layer Entity with body and collider, the given health, no invulnerability
		/// window and no death procs.
		/// </summary>
		static Entity Foe(float x, float y, float hp) { return Make<Entity>(P(x, y), Enemies, e => { e.maxHealth = hp; e.invulnerabilityDuration = 0; e.onDeathProcs = None; }, true); }
		/// <summary>
		/// The layer index passed to instantiateBullet is 2 for a player shot and 3 for any other.
		/// </summary>
		static Bullet Shoot(Bullet prefab, Vector3 at) { return LayerManager.Inst.instantiateBullet(prefab, prefab.isPlayerEntity ? 2 : 3, at); }
		static LeveledEnemy Spawn(Vector3 at) { return LayerManager.Inst.instantiateEntity(Scenes.Enemy.gameObject, LayerManager.LAYER_ENEMY, at).GetComponent<LeveledEnemy>(); }

		/// <summary>
		/// Builds a weapon at (20, 20) with an aimer, a caster C firing the enemy shot at speed 10
		/// and a trigger T with no startup delay and 0.02 s between shots, which setC and setT may
		/// change before activation. After one step it runs use and returns the bullets on either
		/// bullet layer that this weapon fired.
		/// </summary>
		static List<Bullet> Arm<C, T>(Entity holder, Action<C> setC, Action<Weapon> use, Action<T> setT = null) where C : WeaponBulletCaster where T : WeaponTrigger
		{
			Weapon w = Make<Weapon>(P(20, 20), null, x => {
				x.weaponHoldingEntity = holder;
				x.gameObject.AddComponent<WeaponAimer>();
				var c = x.gameObject.AddComponent<C>();
				c.bulletToFire = Scenes.EnemyShot; c.bulletSpeed = 10;
				setC(c);
				var t = x.gameObject.AddComponent<T>();
				t.startupDelay = 0; t.delayBetweenFire = 0.02f;
				setT?.Invoke(t);
			});
			Engine.Step();
			use(w);
			return Shots.GetComponentsInChildren<Bullet>().Concat(Scenes.Layers.enemyBulletLayer.GetComponentsInChildren<Bullet>()).Where(b => b.firedWeapon == w).ToList();
		}

		[Fact]
		public void J12_PlayerAndEnemyWeaponsFireOnTheirBulletLayers()
		{
			Play();
			PlayerEntity player = PlayerEntity.GetInstance();
			// Waits for the player's weapon to put its first shot on the player bullet layer.
			Kit.Until(() => Shots.childCount > 0, 2);
			Bullet shot = Shots.GetChild(0).GetComponent<Bullet>();
			Assert.True(shot.isPlayerEntity && shot.firedWeapon.weaponHoldingEntity == player);
			// The shot flies up at 14 while its transform's up points down.
			Near(V(0, 14), shot.getBulletVelocity());
			Near(V(0, -1), Up(shot.transform));
			Spawn(P(3, 6));
			Kit.Until(() => Scenes.Layers.enemyBulletLayer.childCount > 0, 3);
			Bullet e = Scenes.Layers.enemyBulletLayer.GetChild(0).GetComponent<Bullet>();
			Assert.False(e.isPlayerEntity);
			Vector2 v = e.getBulletVelocity(), aim = player.transform.position - e.transform.position;
			// The fraction is the cosine of the angle between shot and aim, with the shot's length
			// taken as 5; above cos 8° keeps the shot within 8° of the player, a margin over the
			// jitter.
			Assert.True(Math.Abs(v.magnitude - 5) < 1e-3f && (v.x * aim.x + v.y * aim.y) / (5 * aim.magnitude) > Mathf.Cos(8 * Mathf.Deg2Rad));   // at the player, 5° jitter
		}

		/// <summary>
		/// Builds a bare trigger with 0.5 s startup and 0.25 s between fire before set adjusts
		/// them, hooks a Recorder as its weapon and feeds it frames of 0.25 s numbered from 1,
		/// returning the frames it fired on.
		/// </summary>
		static List<int> Fire<T>(int frames, Action<T> set) where T : WeaponTrigger
		{
			var t = Make<T>(Vector3.zero, null, x => { x.startupDelay = 0.5f; x.delayBetweenFire = 0.25f; set(x); });
			var w = t.gameObject.AddComponent<Recorder>();
			t.weapon = w;
			t.resetToStart();
			for (w.frame = 1; w.frame <= frames; w.frame++) t.onPhysicsFrame(0.25f);
			return w.shots;
		}

		[Fact]
		public void TriggersAndAccelerationTurretTiming()
		{
			Engine.Reset();
			// At 0.25 s a frame, the 0.5 s startup ends on frame 2 and each 0.75 s gap is three
			// frames: 2, 5, 8.
			Assert.Equal(new[] { 2, 5, 8 }, Fire<WeaponTrigger>(9, t => t.delayBetweenFire = 0.75f));
			Action<BurstFireTrigger> burst = t => { t.burstSize = 3; t.delayBetweenBurst = 1; };
			// Expected: three shots on consecutive frames, then the next burst five frames after
			// the last shot.
			Assert.Equal(new[] { 3, 4, 5, 10, 11, 12 }, Fire(12, burst));
			// The 0.5 s charge, two frames, delays each burst: the first starts on 5 instead of 3,
			// and the gap after it grows from 5 to 7 frames.
			Assert.Equal(new[] { 5, 6, 7, 14, 15, 16 }, Fire<ChargingBurstTrigger>(16, t => { burst(t); t.chargeDuration = 0.5f; }));
			Assert.Empty(Fire<ChancedBurstFireTrigger>(12, t => { burst(t); t.chanceToFire = 0; }));
			Time.fixedDeltaTime = 0.25f;
			var turret = Make<AccelerationTurret>(Vector3.zero, null, x => { x.accelerationStartingThreshold = 0.5f; x.accelerationFactor = 1; x.patternDuration = 2.5f; });
			var seen = new List<float>();
			for (int i = 0; i < 5; i++) { Assert.False(turret.isPatternFinished()); turret.onFixedUpdate(); seen.Add(turret.elapsedPatternTime); }
			// Steps of 0.25, 0.25, 0.5, 0.75 and 1: once elapsed time reaches the 0.5 threshold,
			// each step grows by a further 0.25 with accelerationFactor 1, and 2.75 passes
			// patternDuration 2.5.
			Assert.Equal(new[] { 0.25f, 0.5f, 1f, 1.75f, 2.75f }, seen);
			Assert.True(turret.isPatternFinished());
			turret.resetPatternDuration();
			turret.onFixedUpdate();
			// resetPatternDuration also drops the acceleration: the next step is a plain 0.25
			// again.
			Assert.Equal(0.25f, turret.elapsedPatternTime);
		}

		[Fact]
		public void AimerAnglesTargetsProximityAndRotation()
		{
			Engine.Reset();
			// fireAngle 90 gives (1, 0), so the aimer counts degrees clockwise from up, against
			// Deg's direction.
			var a = Make<WeaponAimer>(P(1, 1), null, x => x.fireAngle = 90);
			Near(V(1, 0), a.getFireAngle());
			a.aimType = WeaponAimer.AimType.FIXED_TARGET;
			a.fixedAimTarget = V(4, 5);
			// From (1, 1) to (4, 5) is (3, 4), length 5, so (0.6, 0.8).
			Near(V(0.6f, 0.8f), a.getFireAngle());
			a.aimType = WeaponAimer.AimType.AIM_PLAYER;   // no player: the origin, closer than proximityLevel
			Near(V(0, -1), a.getFireAngle());
			a.preventProximityFire = false;
			// Now it aims from (1, 1) at the origin: (-1, -1) normalised.
			Near(V(-0.7071f, -0.7071f), a.getFireAngle());
			var m = a.gameObject.AddComponent<RotatingAimerModifier>();
			m.startingAngle = 10; m.rotationPerFire = 20; m.invertRotatonOnReset = true;
			Engine.Step();
			// Rounds the modified angle of a straight-up shot to whole degrees, counter-clockwise
			// positive as in Deg.
			Func<float> next = () => (float)Math.Round(Deg(m.modifyFireAngle(V(0, 1))));
			// startingAngle 10, then rotationPerFire 20 added at each call.
			Assert.Equal(new[] { 10f, 30f, 50f }, new[] { next(), next(), next() });
			m.resetToStart();
			// With invertRotatonOnReset the sequence restarts at 10 and turns the other way.
			Assert.Equal(new[] { 10f, -10f }, new[] { next(), next() });
		}

		[Fact]
		public void CastersFanSpreadOverrideAndBurstLockAim()
		{
			Play();
			Entity foe = Foe(20, 20, 100);
			List<Bullet> fan = Arm<MultishotCaster, WeaponTrigger>(foe, c => { c.ways = 3; c.angularInterval = 20; c.bulletLifeTime = 0.7f; c.bulletDamage = 0; }, w => w.fire(Vector3.zero));
			// Three ways 20° apart, centred on the aim: -20, 0 and 20.
			Assert.Equal(new[] { -20f, 0f, 20f }, fan.Select(b => (float)Math.Round(Deg(b.getBulletVelocity()))));
			// Each fan bullet: speed 10, damage 0, remaining lifetime 0.7, life 1, and 1 standing
			// for a parent that is the enemy bullet layer.
			Assert.All(fan, b => Assert.Equal(new[] { 10, 0, 0.7f, 1, 1 }, new[] { (float)Math.Round(b.getBulletVelocity().magnitude, 3), b.damage, b.getRemainingLifetime(), b.life, b.transform.parent == Scenes.Layers.enemyBulletLayer ? 1 : 0 }));
			List<Bullet> pellets = Arm<ShotgunCaster, WeaponTrigger>(PlayerEntity.GetInstance(), c => {
				c.bulletToFire = Scenes.PlayerShot; c.pellets = 4; c.bulletSpreading = 15; c.bulletSpeedJittering = 2; c.bulletLife = 3;
			}, w => w.fire(Vector3.zero));
			Assert.Equal(4, pellets.Count);
			// Each pellet is a player shot with life 3, within the 15° spread and 2 of speed
			// jitter around 10, plus 0.01 of slack.
			Assert.All(pellets, b => Assert.True(b.isPlayerEntity && b.life == 3 && Math.Abs(Deg(b.getBulletVelocity())) <= 15.01f && Math.Abs(b.getBulletVelocity().magnitude - 10) <= 2.01f));
			List<Bullet> burst = Arm<WeaponBulletCaster, BurstFireTrigger>(foe, c => { }, w => {
				w.aimerPart.fireAngleJittering = 30;
				// Four 0.02 s frames fire one burst of three under 30° of jitter; the aim is
				// locked only during the burst, so it is free again afterwards.
				for (int i = 0; i < 4; i++) w.onPhysicsFrame(0.02f);
				Assert.False(w.aimerPart.isFireAngleLocked);
			}, t => { t.burstSize = 3; t.delayBetweenBurst = 1; t.lockFireAngleDuringBurst = true; });
			Assert.Equal(3, burst.Count);
			// The shared velocity shows the locked angle held for all three.
			Assert.True(burst.All(b => b.getBulletVelocity() == burst[0].getBulletVelocity()));
		}

		[Fact]
		public void J13_PlayerShotKillsEnemyThroughPhysics()
		{
			Play();
			PlayerEntity player = PlayerEntity.GetInstance();
			var move = player.GetComponent<PlayerMovement>();
			Kit.Until(() => move.enabled, 3);
			// With its movement off the player holds still, so the enemy set straight above it
			// stays in the path of its upward shots.
			move.enabled = false;
			int kills = Level.currentKills;
			Vector3 at = player.transform.position + P(0, 5);
			LeveledEnemy enemy = Spawn(at);
			// The enemy's own ScheduledMovements are stopped so it dies where it spawned, which
			// the final effect check needs.
			foreach (var m in enemy.GetComponents<ScheduledMovement>()) m.enabled = false;
			Engine.Step();
			Assert.Equal(30, enemy.currentHealth);
			Kit.Until(() => enemy.currentHealth < 30, 2);
			// 30 down to 20: one player shot takes 10.
			Assert.Equal(20, enemy.currentHealth);
			Kit.Until(() => enemy == null, 3);
			Assert.Equal(kills + 1, Level.currentKills);
			// The death effect appears exactly at the spawn point.
			Assert.Contains(Fx.Cast<Transform>(), t => t.name == "FX(Clone)" && t.position == at);
		}

		[Fact]
		public void BulletHitDelayPerColliderAndDurability()
		{
			Play();
			Entity foe = Foe(30, 30, 1000);
			foe.damageToBullet = 0.5f;
			// This collider has no body of its own, so attachedRigidbody finds the foe's
			// Rigidbody2D and the stub pairs it with the bullet as well as the foe's own collider.
			Make<CircleCollider2D>(P(30, 30), Enemies).transform.SetParent(foe.transform);
			GameObject hit = Engine.Prefab("Hit"), boom = Engine.Prefab("Boom");
			Bullet b = Shoot(Scenes.PlayerShot, P(30, 30));
			b.setBulletLife(3); b.hitFX = hit; b.destroyFX = boom;
			F(1);
			// The first frame takes 20 from the foe and one life from the bullet.
			Assert.Equal(new[] { 980f, 2 }, new[] { foe.currentHealth, b.life });
			F(5);
			Assert.Equal(980, foe.currentHealth);   // inside the hit delay
			F(6);
			// The next 20 lands between frames 7 and 12; frames 2 to 6 take none.
			Assert.Equal(new[] { 960f, 1 }, new[] { foe.currentHealth, b.life });
			F(15);
			// The third 20, to 940, uses the bullet's last life; six Hit effects over three hits
			// make two per hit, and one Boom marks its end.
			Assert.True(b == null && foe.currentHealth == 940);
			Assert.Equal(new[] { 6, 1 }, new[] { Count(Fx, "Hit"), Count(Fx, "Boom") });
			Make<CircleCollider2D>(P(40, 30), Enemies, null, true);
			Bullet c = Shoot(Scenes.PlayerShot, P(40.5f, 30));
			// A solid bullet overlapping a body ends on its first contact.
			c.GetComponent<CircleCollider2D>().isTrigger = false;
			c.hitFX = hit;
			F(1);
			Assert.True(c == null);
			// The effect sits at the stub's contact point, halfway between the two circles' facing
			// edges, so between the target at 40 and the bullet at 40.5.
			Assert.Contains(Fx.Cast<Transform>(), t => t.name == "Hit(Clone)" && Math.Abs(t.position.x - 40.425f) < 0.01f);
			Entity target = Foe(60, 30, 100);
			Crit crit = Make<Crit>(P(0, 0), null, x => x.criticalChance = 1);
			F(1);
			crit.Hit(target.GetComponent<Collider2D>());
			// criticalChance 1 makes the hit critical and Crit returns damage × 3, so 30 off 100
			// means base damage 10.
			Assert.Equal(70, target.currentHealth);   // the critical damage lands
		}

		/// <summary>
		/// Exposes onCollide so a test can hit a collider directly, without a Collision2D.
		/// </summary>
		class Crit : Bullet
		{
			protected override float onCriticalHit(Collider2D _against) { return damage * 3; }
			public void Hit(Collider2D c) { onCollide(c, null, transform.position); }
		}

		[Fact]
		public void BulletsSpinTurnExpireAndLeaveFusedFxAndTrails()
		{
			Play();
			Bullet b = Shoot(Scenes.EnemyShot, P(30, -30));
			b.setBulletLifetime(1.01f);
			b.spinEulerAngle = P(0, 0, 90);
			b.turnAngle = 90;
			// turnAngle 90 over one second, 50 frames, turns (2, 0) into (0, 2), a
			// counter-clockwise quarter turn.
			b.setBulletVelocity(V(2, 0));
			b.destroyFX = Engine.Prefab("Boom");
			FusedObject fuse = b.fusedFX = Make<FusedObject>(Vector3.zero, b.transform, f => f.fuseTime = 0.5f);
			var s = (ShootingTrailBullet)Shoot(Scenes.Streamer, P(30, 30));
			s.trailLifeTime = 5;
			s.trailDamage = 3;
			F(50);
			Near(V(0, 2), b.getBulletVelocity());
			Near(V(0, -1), Up(b.transform));
			F(2);
			// Two more frames pass the 1.01 s lifetime; a bullet that simply expires shows no
			// destroyFX.
			Assert.True(b == null && Count(Fx, "Boom") == 0);
			var trails = Shots.GetComponentsInChildren<Bullet>().Where(t => t.firedWeapon == null && t != s).ToList();
			Assert.True(trails.Count == 4 && trails.All(t => t.damage == 3) && s != null);   // every 0.2 s up to trailLimit
			Near(V(-8, 0), trails[0].getBulletVelocity());   // trailFireAngle 90, then +180
			Near(V(8, 0), trails[1].getBulletVelocity());
			// The fused effect outlives its bullet, moved onto the enemy bullet layer.
			Assert.Same(Scenes.Layers.enemyBulletLayer, fuse.transform.parent);
			// 0.55 s covers its 0.5 s fuse.
			Engine.Run(0.55f);
			Assert.True(fuse == null);
		}

		/// <summary>
		/// m = 0 selects the enum's zero value; retarget stays -1 unless a test passes an interval.
		/// </summary>
		static Homing Missile(float x, float y, Homing.TargetingMethod t, Homing.HomingMethod m = 0, float retarget = -1)
		{
			var b = (Homing)Shoot(Scenes.HeartMissile, P(x, y));
			b.targetingMethod = t; b.homingMethod = m; b.retargetInterval = retarget;
			return b;
		}

		[Fact]
		public void HomingTargetingSteeringAndRetarget()
		{
			Play();
			// Seen from the missiles at (40, -3.5): c is 2 away, a 3.5 and b 5.
			Entity a = Foe(40, 0, 10), b = Foe(45, -3.5f, 10), c = Foe(40, -5.5f, 10);
			var n = Homing.TargetingMethod.NEAREST;
			Homing near = Missile(40, -3.5f, n, 0, 0.1f), stay = Missile(40, -3.5f, n, Homing.HomingMethod.ACCELERATE);
			Homing low = Missile(40, -3.5f, Homing.TargetingMethod.LOWEST), any = Missile(40, -3.5f, Homing.TargetingMethod.RANDOM, Homing.HomingMethod.HYBRID);
			Func<Homing, GameObject> target = h => Scenes.Get<GameObject>(h, "_homingTarget");
			low.setBulletVelocity(V(3, 0));
			stay.setBulletVelocity(V(0, -3));
			F(1);
			Assert.Same(a.gameObject, target(near));   // c is closer but below y -4.5
			Assert.Same(c.gameObject, target(low));
			Near(V(3 * Mathf.Cos(0.1f), -3 * Mathf.Sin(0.1f)), low.getBulletVelocity(), 1e-3f);   // ROTATE: searchAngle a step, clockwise here
			Near(V(0, 1), stay.getBulletVelocity(), 1e-3f);   // ACCELERATE: -3 + 2, an opposing pull counting double
			Assert.Contains(target(any), new[] { a.gameObject, b.gameObject, c.gameObject });
			UnityEngine.Object.Destroy(a.gameObject);
			F(10);
			// With a gone, near retargets within its 0.1 s interval to b, the next allowed foe;
			// stay, with retargetInterval -1, is left with no target.
			Assert.Same(b.gameObject, target(near));
			Assert.True(target(stay) == null);
		}

		[Fact]
		public void ExplosiveBulletBlastsOnHitAndAtEndOfLife()
		{
			Play();
			// side sits 1 unit from the bomb's point, inside its blast yet not hit directly.
			Entity foe = Foe(30, 30, 1000), side = Foe(31, 30, 1000);
			((ExplosiveBullet)Shoot(Scenes.Bomb, P(30, 30))).explosionDamageMultiplier = 1.5f;
			Func<float[]> health = () => new[] { foe.currentHealth, side.currentHealth };
			F(1);
			// Frame one: only the direct hit, 10 to foe.
			Assert.Equal(new[] { 990f, 1000 }, health());
			F(1);
			// Frame two: the blast takes 30 from both.
			Assert.Equal(new[] { 960f, 970 }, health());
			var blast = Shots.GetComponentInChildren<Explosion>();
			F(15);
			Assert.False(blast.blastCollider.enabled);
			// Fifteen frames on, the blast collider is off and nothing more landed.
			Assert.Equal(new[] { 960f, 970 }, health());
			var timed = (ExplosiveBullet)Shoot(Scenes.Bomb, P(50, 50));
			timed.explodesOnEndOfLife = true;
			timed.setBulletLifetime(0.1f);
			F(10);
			// The end-of-life blast appears on the bomb's spot, at z 0.1.
			Assert.Single(Shots.GetComponentsInChildren<Explosion>(), x => x.transform.position == P(50, 50, 0.1f));
			Explosion bare = (Explosion)Shoot(Scenes.Blast, P(60, 60));
			bare.blastCollider = null;
			F(30);
			Assert.True(bare == null);   // without its blast collider it still ends with its lifetime
		}

		[Fact]
		public void J14_EnemyAndPlayerTakeHitsShowHealthAndDie()
		{
			Play();
			LeveledEnemy enemy = Spawn(P(30, 30));
			Engine.Run(0.3f);
			enemy.onHitBy(Scenes.PlayerShot, 10);
			Assert.Equal(new[] { 30f, 20 }, new[] { enemy.maxHealth, enemy.currentHealth });
			enemy.onHitBy(Scenes.PlayerShot, 10);
			Assert.Equal(20, enemy.currentHealth);   // the hit restarted its invulnerability window
			// 0.25 s outlasts the restarted window, so the next hit lands.
			Engine.Run(0.25f);
			int kills = Level.currentKills;
			Vector3 at = enemy.transform.position;
			enemy.onHitBy(Scenes.PlayerShot, 50);
			Engine.Step();
			Assert.True(enemy == null && Level.currentKills == kills + 1);
			Assert.Contains(Fx.Cast<Transform>(), t => t.name == "FX(Clone)" && t.position == at);
			PlayerEntity player = PlayerEntity.GetInstance();
			Kit.Until(() => player.invulnerabilityDuration <= 0, 3);
			player.onHitBy(Scenes.EnemyShot, 25);
			// 25 of 100 leaves 75, shown as a fill of 0.75.
			Assert.Equal(new[] { 75f, 0.75f }, new[] { player.currentHealth, Scenes.HealthBar.targetImage.fillAmount });
			player.onHitBy(Scenes.EnemyShot, 25);
			Assert.Equal(75, player.currentHealth);
			Kit.Until(() => player.invulnerabilityDuration <= 0, 1);
			player.onHitBy(Scenes.EnemyShot, 500);
			// Death ends the run at once: no player instance, not playing.
			Assert.False(PlayerEntity.hasInstance || GameControl.isPlayingGame());
			Assert.Contains("death", player.targetAnimator.triggers);
			Engine.Step();
			Assert.True(player == null && player.fusedFX != null);   // the wreck stays behind
		}

		[Fact]
		public void EntityDamageFormulaInvulnerabilityAndHeal()
		{
			Play();
			Entity e = Foe(30, 30, 100);
			e.damageRatioResist = 0.2f;
			e.damageFixedResist = 3;
			e.healthGauge = new GameObject("Gauge").AddComponent<HealthGauge>();
			Transform bar = e.healthGauge.gaugeForeground = new GameObject("Bar").transform;
			Engine.Step();
			Func<float, float, float> hit = (d, mult) => { float h = e.currentHealth; e.onHitBy(null, d, mult); return h - e.currentHealth; };
			Assert.Equal(5, hit(10, 1));      // 10 x 0.8 - 3
			Assert.Equal(1, hit(4.5f, 1));    // 0.6 counts as 1
			Assert.Equal(0, hit(3.5f, 1));
			Assert.Equal(7, hit(10, 1.5f));   // 7.5 floored
			// Health went 100 - 5 - 1 - 0 - 7 = 87, and the bar's x scale is health over max,
			// 0.87.
			Assert.Equal(0.87f, bar.localScale.x, 3);
			e.invulnerabilityDuration = 1;
			// A positive invulnerabilityDuration blocks the hit.
			Assert.Equal(0, hit(50, 1));
			e.invulnerabilityDuration = 0;
			e.getHealed(50);
			// Healing caps at maxHealth: 87 + 50 gives 100.
			Assert.Equal(100, e.currentHealth);
			Assert.True(e.getDamaged(null, 150));
			Assert.Equal(0, bar.localScale.x);
			// getDamaged reports true for the killing blow and false for a hit on an entity
			// already dead.
			Assert.False(e.getDamaged(null, 10));
		}

		[Fact]
		public void EntityCyclesTurretsAndRunsJobsWhileActive()
		{
			Play();
			Probe job = null;
			Turret other = null;
			Make<Entity>(P(30, 30), Enemies, e => {
				e.onDeathProcs = None;
				job = Make<Probe>(Vector3.zero, e.transform, j => { j.leadDelay = 0.05f; j.activeDuration = 9; });
				job.gameObject.AddComponent<ScheduledJobRunnerTurret>().patternDuration = 0.09f;
				other = Make<Turret>(Vector3.zero, e.transform, t => t.patternDuration = 0.19f);
			});
			Assert.False(job.enabled);
			F(3);
			// By 0.06 s the 0.05 s lead delay has passed and the job has started.
			Assert.True(job.enabled && job.starts == 1);
			F(2);
			// By 0.10 s the runner's 0.09 s pattern is over and the job is off, the plain turret
			// not yet counting time.
			Assert.False(job.enabled);
			Assert.Equal(0, other.elapsedPatternTime);
			F(10);
			// By 0.30 s the plain turret's 0.19 s has run and the job is back, still inside its
			// lead delay.
			Assert.True(job.enabled && job.starts == 1);
			F(3);
			// By 0.36 s the lead delay has passed again for the second start.
			Assert.Equal(2, job.starts);
		}

		[Fact]
		public void DeathProcsExpiryAndRankScaling()
		{
			Play();
			Func<float, Entity> withProcs = x => {
				Entity e = Foe(x, 30, 10);
				var shot = e.gameObject.AddComponent<TriggeredBulletCreator>();
				shot.bulletToCreate = Scenes.EnemyShot;
				var spawn = e.gameObject.AddComponent<TriggeredEntityCreator>();
				spawn.entityToCreate = Scenes.Enemy;
				e.onDeathProcs = new List<TriggeredEffect> { shot, spawn };
				return e;
			};
			Entity killed = withProcs(30), forced = withProcs(35);
			Engine.Step();
			killed.getDamaged(null, 10);
			// forceDestroy removes forced without running its procs: only killed's shot, at (30,
			// 30), and one spawned Enemy appear.
			forced.forceDestroy();
			Engine.Step();
			Assert.True(Scenes.Layers.enemyBulletLayer.Cast<Transform>().Single().position == P(30, 30));
			Assert.Equal(1, Count(Enemies, "Enemy"));
			int kills = Level.currentKills;
			Func<bool, string, TimedEntity> timed = (show, fx) => Make<TimedEntity>(P(30, 20), Enemies, t => {
				t.lifeTime = 0.1f; t.showFXOnExpire = show; t.destroyGFXs = new[] { Engine.Prefab(fx) }; t.onDeathProcs = None;
			});
			TimedEntity shown = timed(true, "Boom"), quiet = timed(false, "Mist");
			// Both 0.1 s lives end within 8 frames, 0.16 s; only the one with showFXOnExpire
			// leaves its effect, and both count as kills.
			F(8);
			Assert.True(shown == null && quiet == null);
			Assert.Equal(new[] { 1, 0, kills + 2 }, new[] { Count(Fx, "Boom"), Count(Fx, "Mist"), Level.currentKills });
			Level.rank = 2;
			LeveledEnemy ranked = Spawn(P(40, 30));
			Engine.Step();
			var w = ranked.GetComponentInChildren<GenericLeveledWeapon>();
			var trigger = (BurstFireTrigger)w.triggerPart;
			// Rank 2 gives the spawned enemy 90 health while the prefab keeps 30, with burst 7,
			// ways 5 and speed 10.
			Assert.Equal(new[] { 90f, 90, 7, 5, 10, 30 }, new[] { ranked.maxHealth, ranked.currentHealth, trigger.burstSize, ((MultishotCaster)w.casterPart).ways, w.casterPart.bulletSpeed, Scenes.Enemy.maxHealth });
			Assert.Equal(0.15f * 25 / 27, trigger.delayBetweenFire, 4);
		}

		[Fact]
		public void BossDamageAndDeathAnimations()
		{
			Play();
			Probe job = Make<Probe>(Vector3.zero, null, j => j.enabled = false);
			var boss = Make<AnimatedBossEntity>(P(30, 30), Enemies, b => {
				b.maxHealth = 100; b.invulnerabilityDuration = 0; b.onDeathProcs = None; b.targetAnimator = b.gameObject.AddComponent<Animator>();
				b.damageAnimationTrigger = "hurt"; b.deathAnimationTrigger = "die"; b.damageAnimationHealth = 50; b.deathScheduledAction = job;
			});
			Engine.Step();
			foreach (float d in new[] { 20f, 20, 15 }) boss.getDamaged(null, d);
			Assert.Equal(new[] { "hurt" }, boss.targetAnimator.triggers);   // on the third hit, the extra 5 dropped
			boss.invulnerabilityDuration = 1;
			boss.getDamaged(null, 30);
			boss.invulnerabilityDuration = 0;
			boss.getDamaged(null, 20);
			Assert.Equal(new[] { "hurt", "die" }, boss.targetAnimator.triggers);   // 30 while invulnerable did not count
			// Death enables the job given as deathScheduledAction, which Make left disabled.
			Assert.True(job.enabled);
		}

		[Fact]
		public void J15_WaveSpawnsEnemiesAndTooltipFades()
		{
			Kit.EnterGame();
			// Unlike Play, only the pattern jobs stop here, so the level's own spawners run the
			// wave.
			foreach (var j in Scenes.Patterns.GetComponentsInChildren<ScheduledJob>()) j.enabled = false;
			var spawns = new Dictionary<int, Vector3>();
			// Records each enemy's position the first time it is seen, keyed by instance id, so
			// later movement does not change it.
			Action watch = () => { foreach (Transform t in Enemies) if (!spawns.ContainsKey(t.GetInstanceID())) spawns[t.GetInstanceID()] = t.position; };
			Func<TooltipBox> tip = () => Scenes.Hud.screenRect.GetComponentInChildren<TooltipBox>();
			Kit.Until(() => tip() != null, 2);
			TooltipBox box = tip();
			Assert.Equal("Tap a run of same-coloured blocks to launch a skill", box.tooltipText.text);
			Assert.True(box.transform.position == P(0, 1));
			Engine.Run(0.5f);
			Assert.Equal(1, box.canvasGroup.alpha);
			float low = 1;
			// Tracks the lowest alpha until the box is destroyed; a full fade must reach 0.
			Kit.Until(() => { watch(); if (box == null) return true; low = Math.Min(low, box.canvasGroup.alpha); return false; }, 3);
			Assert.Equal(0, low);
			Kit.Until(() => { watch(); return spawns.Count == 3; }, 8);
			// Another 300 steps bring no fourth enemy.
			for (int i = 0; i < 300; i++) { Engine.Step(); watch(); }
			Assert.Equal(3, spawns.Count);
			// Each spawned within 3 of centre, at height 9.5.
			Assert.All(spawns.Values, p => Assert.True(Math.Abs(p.x) <= 3 && p.y == 9.5f));
			GameControl.ShowTooltip("Stay", P(0, 2), 0);
			Engine.Run(1);
			Assert.Equal(1, Scenes.Hud.screenRect.GetComponentsInChildren<TooltipBox>().Single(b => b.tooltipText.text == "Stay").canvasGroup.alpha);   // a duration of 0 keeps it shown
		}

		[Fact]
		public void ScheduledJobLeadDelayRepeatsFreezeAndReset()
		{
			Engine.Reset();
			Func<float, int, float, Probe> job = (lead, repeats, accel) => Make<Probe>(Vector3.zero, null, j => {
				j.leadDelay = lead; j.activeDuration = 0.1f; j.repeatPeriod = 0.3f; j.repeats = repeats; j.timeAcceleration = accel;
			});
			Probe j1 = job(0.1f, 1, 1), fast = job(0.1f, 0, 2), now = job(0, 0, 1);
			F(2);
			// After 0.04 s only now, with no lead delay, has started; fast runs its delay at
			// double speed, so 0.08 of its 0.1 s has passed.
			Assert.Equal(new[] { 0, 1 }, new[] { fast.starts, now.starts });
			F(1);
			// The third frame brings fast to 0.12 of its 0.1 s delay, so it starts.
			Assert.Equal(1, fast.starts);
			F(1);
			Assert.Equal(0, j1.starts + j1.steps);
			F(2);
			Assert.Equal(new[] { 1, 2 }, new[] { j1.starts, j1.steps });   // one start, even when the delay ends right on a step
			Physics2D.autoSimulation = false;
			F(20);
			// With autoSimulation off, 20 frames leave j1's steps at 2: the jobs do not advance.
			Assert.Equal(2, j1.steps);
			Physics2D.autoSimulation = true;
			F(60);
			// j1 with repeats 1 starts once, repeats once and completes twice; now with repeats 0
			// completes once.
			Assert.Equal(new[] { 1, 1, 2, 1, 0, 1 }, new[] { j1.starts, j1.reps, j1.completes, now.starts, now.reps, now.completes });
			j1.Reset();
			F(60);
			// Reset runs j1's whole cycle again: one more start, one more repeat and two more
			// completes.
			Assert.Equal(new[] { 2, 2, 4 }, new[] { j1.starts, j1.reps, j1.completes });
		}

		[Fact]
		public void StepGeneratorCyclesDataAndPostponersDelayJobs()
		{
			Play();
			Func<string, float, Vector3, EntitySpawnData> data = (name, x, v) => {
				GameObject p = Engine.Prefab(name);
				p.AddComponent<Rigidbody2D>();
				p.AddComponent<Entity>().onDeathProcs = None;
				// A region 2 wide with no height around (x, 30).
				return new EntitySpawnData { entityPrefab = p, spawnRegion = new Bounds(P(x, 30), P(2, 0)), initialVelocity = v };
			};
			Make<StepEntityGenerator>(Vector3.zero, null, s => {
				s.activeDuration = 0.05f; s.repeatPeriod = 0.2f; s.repeats = 2;
				s.spawnDatas = new[] { data("A", 30, P(1, 0)), data("B", 40, P(0, -1)) };
				s.gameObject.AddComponent<ScheduledJobPostponer>().delay = 0.3f;
			});
			Make<EnemySpawnPattern>(Vector3.zero, null, p => {
				var gen = p.gameObject.AddComponent<EntityGenerator>();
				gen.entityPrefab = data("C", 0, P(0, 0)).entityPrefab;
				gen.activeDuration = 0.1f;
				p.PostponeSpawners(0.25f);
				p.PostponeSpawners(0.25f);
				p.AccelerateSpawners(3);
				p.AccelerateSpawners(2);   // spawns at (0.5 + 0.1) / 2 s
			});
			Func<string> names = () => string.Concat(Enemies.Cast<Transform>().Select(t => t.name[0]));
			// The expected (0.5 + 0.1) / 2 = 0.3 s reads as the two postpones adding to 0.5 and
			// the second acceleration, 2, replacing the first: 13 frames, 0.26 s, are too early
			// and 17, 0.34 s, are past it.
			F(13);
			Assert.Equal("", names());
			F(4);
			Assert.Equal("C", names());
			F(60);
			// The step generator, postponed 0.3 s, then spawns A, B and A across its repeats,
			// cycling its data in order.
			Assert.Equal("CABA", names());
			Near(V(1, 0), Enemies.GetChild(1).GetComponent<Rigidbody2D>().velocity);
			// Children 1 and 2 are the first A and B, moving at their initialVelocity.
			Near(V(0, -1), Enemies.GetChild(2).GetComponent<Rigidbody2D>().velocity);
		}

		[Fact]
		public void KickSetterAndTurnMovementsDriveVelocity()
		{
			Engine.Reset();
			var kick = Make<RandomKickMovement>(P(0, 0), null, m => { m.gameObject.AddComponent<Rigidbody2D>(); m.kickPower = 3; }).GetComponent<Rigidbody2D>();
			var set = Make<ScheduledVelocitySetter>(P(9, 0), null, m => { m.gameObject.AddComponent<Rigidbody2D>(); m.velocityRange = new Bounds(P(1, 2), Vector3.zero); m.resetVelocityOnComplete = true; }).GetComponent<Rigidbody2D>();
			var turn = Make<TurnMovement>(P(20, 0), null, m => { m.gameObject.AddComponent<Rigidbody2D>().velocity = V(2, 0); m.turnAnglePerSecond = 90; }).GetComponent<Rigidbody2D>();
			F(25);
			Assert.Equal(1.5f, kick.velocity.magnitude, 3);   // half the phase, half the kick
			Near(V(1, 2), set.velocity);
			// 25 frames at 90°/s turn (2, 0) by 45° to (√2, √2), and the facing turns with it.
			Near(V(1.4142f, 1.4142f), turn.velocity);
			Near(V(-0.7071f, 0.7071f), Up(turn.transform));
			F(60);
			// Both have finished their phase: the kick has ended and the setter has cleared
			// velocity, as resetVelocityOnComplete asks.
			Assert.True(kick.velocity == Vector2.zero && set.velocity == Vector2.zero);
			Near(V(0, 2), turn.velocity, 0.07f);   // turned only during its phase
		}

		/// <summary>
		/// A HostileObject at (30, 20) with body, 40 health, no invulnerability window and an empty
		/// child as status FX container; init runs last and may override any of these.
		/// </summary>
		static HostileObject Rock(Action<HostileObject> init)
		{
			return Make<HostileObject>(P(30, 20), null, h => {
				h.maxHealth = 40; h.invulnerabilityDuration = 0;
				h.statusFXContainer = Child(h.transform).gameObject;
				init(h);
			}, true);
		}

		[Fact]
		public void J25_HostileObjectDamageStatusEffectAndDeath()
		{
			Play();
			HostileObject h = Rock(x => { x.damageRatioResist = 0.5f; x.damageFixedResist = 2; x.destroyFX = Engine.Prefab("Boom"); });
			Func<float> health = () => Scenes.Get<float>(h, "_health");
			Engine.Step();
			var body = h.GetComponent<Rigidbody2D>();
			h.onHitBy(null, body, V(1, 2), 10);
			// 10 × 0.5 - 2 = 3 off 40, and the hit sets the body's velocity to the given (1, 2).
			Assert.Equal(37, health());
			Near(V(1, 2), body.velocity);
			var weaken = new Weaken(Engine.Prefab("Burn"));
			h.addStatusEffect(weaken);
			Assert.Same(weaken, h.lookForStatusEffect(typeof(Weaken)));
			Assert.Equal(1, Count(h.statusFXContainer.transform, "Burn"));
			h.onHitBy(null, null, Vector2.zero, 10);
			// Weaken zeroes the ratio resist and doubles damage after the fixed resist: (10 - 2) ×
			// 2 = 16, so 37 gives 21.
			Assert.Equal(21, health());
			F(20);
			// Three ticks of 1 take 21 to 18, then the effect ends and its Burn copy goes.
			Assert.Equal(new[] { 3f, 18, 0 }, new[] { weaken.ticks, health(), Count(h.statusFXContainer.transform, "Burn") });
			Assert.False(h.hasStatusEffect());
			h.invulnerabilityDuration = 1;
			h.onHitBy(null, body, V(0, -3), 100);
			// While invulnerable, health holds at 18, yet the knockback still sets velocity.
			Assert.Equal(18, health());
			Near(V(0, -3), body.velocity);
			h.invulnerabilityDuration = 0;
			Vector3 at = h.transform.position;
			h.onHitBy(null, null, Vector2.zero, 100);
			Engine.Step();
			Assert.True(h == null);
			Assert.Equal(at, Fx.Cast<Transform>().Single(t => t.name == "Boom(Clone)").position);   // the destroy effect where it died
			HostileObject r = Rock(x => x.invulnerabilityDuration = 0.1f);
			Engine.Run(0.15f);
			r.onHitBy(null, null, Vector2.zero, 5);
			r.onHitBy(null, null, Vector2.zero, 5);
			Assert.Equal(35, Scenes.Get<float>(r, "_health"));   // the first hit restarted the window
		}

		[Fact]
		public void HostileObjectLockSourceAndFxContainer()
		{
			Play();
			HostileObject h = Rock(x => { x.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation; x.statusFXScale = 2; });
			Engine.Step();
			var body = h.GetComponent<Rigidbody2D>();
			GameObject net = new GameObject("Net");
			Func<bool> locked = () => body.constraints == RigidbodyConstraints2D.FreezePosition;
			h.lockPosition(net);
			h.lockPosition(net);
			h.unlockPosition(null);
			h.onHitBy(null, null, Vector2.zero, 0);
			Assert.True(locked());   // neither another source nor a hit without damage frees it
			h.onHitBy(null, null, Vector2.zero, 5);
			// A damaging hit frees it and restores the FreezeRotation it had before.
			Assert.Equal(RigidbodyConstraints2D.FreezeRotation, body.constraints);
			h.lockPosition();
			h.unlockPosition(net);
			// A lock with no source is still released by an unlock naming a source.
			Assert.False(locked());
			GameObject spark = Engine.Prefab("Spark");
			// statusFXScale 2 scales x and y; z stays 1.
			Assert.True(h.addFX(spark).transform.localScale == P(2, 2, 1));
			h.statusFXContainer = null;
			Assert.Null(h.addFX(spark));
			// With no container addFX gives null unless its second argument is true, which parents
			// the copy to the object itself.
			Assert.Same(h.transform, h.addFX(spark, true).transform.parent);
			h.statusEffectResist = 1;
			h.addStatusEffect(new Weaken(spark));
			// statusEffectResist 1 keeps the effect off.
			Assert.False(h.hasStatusEffect());
			h.forceDestroy();
			Engine.Step();
			Assert.True(h == null);
		}
	}
}
