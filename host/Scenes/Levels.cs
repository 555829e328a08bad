// The level scenes, one per level of the catalogue: what GameManager and the balls look up. The camera looks along +z
// from z = -10 over a view 10 units high; balls start near the bottom (x = 0) and are thrown into the depth, landing on
// the basket's plane (z = 6). A ball swiped straight up lands at x = 0, where the basket stands: it falls through the
// basket's HitSensor; one swiped far to the side lands beside it, on the floor. On the Intern level the basket
// rides the intern's rolling chair.
using System;
using UnityEngine;

namespace Host
{
    static class LevelScenes
    {
        public const float BASKET_Z = 6f;
        // The basket's rim, measured from its position.
        const float HALF_WIDTH = 0.6f;
        const float CENTER_TO_TOP = 0.5f;

        public static void register ()
        {
            foreach (GameInformation.LevelEntry level in GameInformation.getLevels ()) {
                string scene = level.scene_name;
                EngineHost.RegisterScene (scene, () => build (scene));
            }
            Props.register ();
        }

        static void build (string scene)
        {
            GameObject camera = Build.node ("Main Camera", null, 0f, 0f, -10f);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera> ().orthographicSize = 5f;

            GameObject managers = Build.node ("GameManager", null);
            GameManager game = managers.AddComponent<GameManager> ();
            LevelInformation info = managers.AddComponent<LevelInformation> ();
            info.wind_arrow_position = new Vector2 (0f, -60f);
            info.missed_shots_to_show_mission = 2;
            managers.AddComponent<FireManager> ();
            game.m_current_state = new GameManager.GameState ();
            game.m_previous_state = new GameManager.GameState ();
            game.m_rewind_state = new GameManager.RewindBallState ();

            Build.node ("InputManager", null).AddComponent<InputManager> ();
            // The level's own button back to the menu (RootScene).
            Build.button ("HomeButton", null, game.returnToMenu);
            Build.node ("MultiplierRelaySpawner", null).AddComponent<MultiplierRelaySpawner> ();

            // One physics material per ball the level keeps (20) and the ready one.
            MaterialsManager materials = Build.node ("MaterialsManager", null).AddComponent<MaterialsManager> ();
            materials.m_materials = new System.Collections.Generic.List<PhysicsMaterial2D> ();
            for (int i = 0; i < 21; i++)
                materials.m_materials.Add (new PhysicsMaterial2D ("ball_material_" + i));

            game.m_baskets = new[] { basket ("main_basket", 0f, 0f) };
            if (scene == "Cubicle")
                game.m_baskets = new[] { game.m_baskets[0], mug () };

            GameObject floor = Build.node ("Floor", null, 0f, -1f, BASKET_Z);
            floor.AddComponent<BoxCollider2D> ().size = new Vector2 (40f, 1f);

            Build.node ("FanLeft", null, -4f, 0f, BASKET_Z).tag = "FanLeft";
            Build.node ("FanRight", null, 4f, 0f, BASKET_Z).tag = "FanRight";

            if (scene == "Intern") {
                GameObject chair = Build.node ("intern_chair", null, 0f, 0f, BASKET_Z);
                chair.AddComponent<Animator> ();
                Build.node ("character_intern", null, 2f, 0f, BASKET_Z).AddComponent<Animator> ();
                movingBasket (game.m_baskets[0], chair);
            }

            Props.build (scene, game);
        }

        // The Cubicle's coffee mug, left of the main basket: a second basket (the hot_coffee achievement's
        // "mug_basket"), worth two paper points a hit. A ball swiped half-way to the left (swipe -1.5 2.6) with no
        // wind is thrown at it.
        static BasketBehavior mug ()
        {
            BasketBehavior mug = basket ("mug_basket", -3f, 0f);
            mug.point_value = 2;
            return mug;
        }

        // The basket rides on the intern's rolling chair: the chair's clip moves it, and freezing stops the clip.
        static void movingBasket (BasketBehavior basket, GameObject chair)
        {
            basket.transform.parent.parent.SetParent (chair.transform);
            chair.AddComponent<RollingClip> ();
            MovingBasketManager manager = Build.node ("MovingBasketManager", null).AddComponent<MovingBasketManager> ();
            manager.m_motion_animators = new[] { chair.GetComponent<Animator> () };
            manager.freeze_effect = Prefabs.s_freeze_effect;
            manager.m_freeze_spawn_root = basket.gameObject;
        }

        // A basket under two holders (the vacuum aims at its grandparent), with its HitSensor just below the rim.
        internal static BasketBehavior basket (string name, float x, float y)
        {
            GameObject root = Build.node (name + "_root", null, x, y, BASKET_Z);
            GameObject mount = Build.node (name + "_mount", root);
            BasketBehavior basket = Build.node (name, mount).AddComponent<BasketBehavior> ();
            basket.half_width = HALF_WIDTH;
            basket.center_to_top = CENTER_TO_TOP;

            GameObject sensor = Build.node ("HitSensor", basket.gameObject, 0f, CENTER_TO_TOP - 0.25f);
            sensor.AddComponent<HitSensor> ();
            BoxCollider2D trigger = sensor.AddComponent<BoxCollider2D> ();
            trigger.isTrigger = true;
            trigger.size = new Vector2 (2f * HALF_WIDTH, 0.5f);
            return basket;
        }
    }

    // The chair's clip, played as its Animator would: it rolls from side to side at the Animator's speed, while the
    // Animator is enabled.
    sealed class RollingClip : MonoBehaviour
    {
        const float AMPLITUDE = 2.5f;
        const float PERIOD = 6f;

        Animator m_animator;
        float m_time;

        void Awake ()
        {
            m_animator = GetComponent<Animator> ();
        }

        void Update ()
        {
            if (!m_animator.enabled)
                return;
            m_time += Time.deltaTime * m_animator.speed;
            Vector3 position = transform.localPosition;
            transform.localPosition = new Vector3 (AMPLITUDE * (float)Math.Sin (2.0 * Math.PI * m_time / PERIOD), position.y, position.z);
        }
    }
}
