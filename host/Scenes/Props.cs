// The props of the levels that have them, holding what their scripts look up. With no wind, a swipe (DX, DY) lands a
// ball at x = 6.1 DX / |(DX, DY)|: "swipe 3 4" at x 3.66, "swipe -1 3" at -1.93, "swipe 4 3" at 4.88, "swipe 1 0" at
// 6.1 (and their mirrors at -x); the props are hit there, on the basket's plane.
// - Medium: the computer at 3.66 (catches fire from a burning ball), the papers at -6.1 (too) and the filing cabinet at
//   -3.66 (a hit files the papers away, putting their fire out), the accountant (cheers a new best, sighs at a lost
//   streak, waves when clicked);
// - Easy: the jerk's chair at 3.66 and the co-worker beside it;
// - Boss: the boss at -3.66, his coffee cup at -1.93 (a basket), the aquarium: its left glass at 3.66, its water (the
//   fish tank's achievement) and chest at 4.88 (a basket), its right glass at 6.1.
using System.Collections.Generic;
using Dragonvale;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    static class Props
    {
        static GameObject s_fire;
        static GameObject s_splash_small;
        static GameObject s_splash_large;

        public static void register ()
        {
            // A fire: flames with their smoke as the first child, each holding a few particles.
            s_fire = EngineHost.RegisterPrefab (null, new GameObject ("Fire"));
            particles (s_fire);
            particles (Build.node ("Smoke", s_fire));
            s_fire.AddComponent<FireReport> ();

            s_splash_small = effect ("splash_small");
            s_splash_large = effect ("splash_large");
        }

        static void particles (GameObject go)
        {
            go.AddComponent<ParticleSystem> ().SetParticles (new ParticleSystem.Particle[8], 8);
        }

        static GameObject effect (string name)
        {
            GameObject effect = EngineHost.RegisterPrefab (null, new GameObject (name));
            effect.AddComponent<SpawnReport> ();
            return effect;
        }

        public static void build (string scene, GameManager game)
        {
            game.GetComponent<FireManager> ().fire_prefab = s_fire;
            switch (scene) {
            case "Medium":
                office ();
                break;
            case "Easy":
                jerk ();
                break;
            case "Boss":
                boss (game);
                break;
            }
        }

        // A rounded prop standing on the floor (whose top is at y = -0.5), 2 high, its centre beside x (on the given
        // side) so that a ball landing at x glances off it and rolls down rather than staying on top.
        static GameObject solid (string name, float x, float side)
        {
            GameObject go = Build.node (name, null, x + side * 0.8f, 0.5f, LevelScenes.BASKET_Z);
            go.AddComponent<CircleCollider2D> ().radius = 1f;
            return go;
        }

        // A pane of the aquarium's glass, 3 high.
        static GameObject pane (string name, float x)
        {
            GameObject go = Build.node (name, null, x, 1f, LevelScenes.BASKET_Z);
            go.AddComponent<BoxCollider2D> ().size = new Vector2 (0.4f, 3f);
            return go;
        }

        static MeshRenderer renderer (GameObject go, string material)
        {
            MeshRenderer renderer = go.AddComponent<MeshRenderer> ();
            renderer.material = new Material { name = material };
            return renderer;
        }

        static Animator animator (GameObject go, params string[] layers)
        {
            Animator animator = go.AddComponent<Animator> ();
            animator.runtimeAnimatorController = new RuntimeAnimatorController ();
            EngineHost.SetAnimatorLayers (animator, layers);
            go.AddComponent<PropAnimator> ().m_layers = layers;
            return animator;
        }

        static void watch (GameObject[] objects, params Renderer[] renderers)
        {
            PropWatch watch = Build.node ("PropWatch", null).AddComponent<PropWatch> ();
            watch.m_objects = objects;
            watch.m_renderers = renderers;
        }

        static void office ()
        {
            FlammableObject cpu = solid ("cpu_tower", 3.66f, -1f).AddComponent<FlammableObject> ();
            cpu.local_fire_position = new Vector2 (0f, 1.5f);
            cpu.fire_size = new Vector2 (1f, 1.5f);
            cpu.direct_trigger_achievement = "overclocked_cpu";

            GameObject papers = solid ("paper_stack", -6.1f, -1f);
            papers.AddComponent<FlammableObject> ().fire_size = new Vector2 (1.2f, 1f);

            GameObject cabinet = solid ("filing_cabinet", -3.66f, 1f);
            GameObject filed = Build.node ("paper_stack_filed", cabinet);
            filed.SetActive (false);
            GameObject drawer = Build.node ("drawer", cabinet);
            MeshRenderer drawer_renderer = renderer (drawer, "drawer_closed");
            InteractiveElement element = cabinet.AddComponent<InteractiveElement> ();
            element.direct_trigger_achievement = "file_this";
            element.m_interaction_triggers = new[] { new InteractiveElement.InteractionTrigger {
                required_ball = "",
                hide_objects = new[] { papers },
                show_objects = new[] { filed },
                texture_switch_root = drawer,
                new_material = new Material { name = "drawer_open" },
                sound_effect = "Crumple",
                animator_to_trigger = animator (cabinet),
                animator_trigger_key = "Open",
            } };

            // The accountant's Animator plays a typing layer over its base; the calculator on the desk is its child.
            GameObject accountant = Build.node ("character_accountant", null, -1.93f, 0.5f, LevelScenes.BASKET_Z);
            Animator accountant_animator = animator (accountant, "Base Layer", "Typing");
            GameObject calculator = Build.node ("calculator", accountant);
            animator (calculator);
            ChildStateController children = accountant.AddComponent<ChildStateController> ();
            children.events = new List<ChildStateControllerEvent> {
                new ChildStateControllerEvent { gameObject = calculator, state = "NewBest", parameterName = ChildStateControllerEvent.ParamGameObjectActive,
                    parameterValueBool = true, parameterType = AnimatorControllerParameterType.Bool },
                new ChildStateControllerEvent { gameObject = calculator, state = "NewBest", parameterName = "Spin",
                    parameterType = AnimatorControllerParameterType.Trigger, delay = 0.5f },
                new ChildStateControllerEvent { gameObject = calculator, state = "StreakEnd", parameterName = ChildStateControllerEvent.ParamGameObjectActive,
                    parameterValueBool = false, parameterType = AnimatorControllerParameterType.Bool },
            };
            accountant.GetComponent<PropAnimator> ().m_behaviours = new Dictionary<string, StateMachineBehaviour[]> {
                { "NewBest", new StateMachineBehaviour[] { new ChildStateControllerStateBehaviour { state = "NewBest" } } },
                { "StreakEnd", new StateMachineBehaviour[] { new ChildStateControllerStateBehaviour { state = "StreakEnd" },
                    new LayerDisabler { layers = new[] { "Typing" } } } },
            };
            accountant.AddComponent<AccountantShotListener> ();
            ProtoButtonMessenger messenger = accountant.AddComponent<ProtoButtonMessenger> ();
            accountant.AddComponent<Button> ().onClick.AddListener (() => messenger.SendTriggerAfterWait ("Wave"));

            watch (new[] { papers, filed, calculator }, drawer_renderer);
        }

        // The jerk sits on the chair (his Animator and body are its child); the co-worker beside him only reacts.
        static void jerk ()
        {
            GameObject chair = solid ("jerk_chair", 3.66f, -1f);
            MeshRenderer chair_renderer = renderer (chair, "chair");
            GameObject jerk = Build.node ("character_jerk", chair);
            animator (jerk);
            MeshRenderer jerk_renderer = renderer (jerk, "jerk");
            JerkSensor sensor = chair.AddComponent<JerkSensor> ();
            sensor.m_sjp_animator = animator (Build.node ("character_sjp", null, 6.1f, 0.5f, LevelScenes.BASKET_Z));
            sensor.burned_material = new Material { name = "burned" };
            sensor.minimum_between_triggers = 1f;

            watch (new GameObject[0], chair_renderer, jerk_renderer);
        }

        // The boss reacts to hits on him; his animation events are his BossSensor's methods. His coffee cup is a
        // basket on the desk beside him, with the coffee in it. The aquarium's left glass breaks under an explosive
        // hit, its right glass passes such a hit on, and an explosive ball scoring in the chest breaks it too; its
        // water goes with the glass.
        static void boss (GameManager game)
        {
            GameObject boss = solid ("character_boss", -3.66f, -1f);
            BossSensor sensor = boss.AddComponent<BossSensor> ();
            sensor.m_boss_controller = animator (boss);
            MeshRenderer body = renderer (Build.node ("boss_body", boss), "boss");
            sensor.m_burned_boss_material = new Material { name = "boss_burned" };

            BasketBehavior cup = LevelScenes.basket ("coffee_cup", -1.93f, 0f);
            sensor.m_cup_basket_root = cup.transform.parent.parent.gameObject;
            GameObject coffee = Build.node ("coffee", cup.gameObject, 0f, 0.1f);
            coffee.AddComponent<CoffeeCupInnards> ().m_boss = sensor;
            BoxCollider2D coffee_trigger = coffee.AddComponent<BoxCollider2D> ();
            coffee_trigger.isTrigger = true;
            coffee_trigger.size = new Vector2 (0.8f, 0.3f);

            GameObject glass = pane ("aquarium", 3.66f);
            AquariumBehavior aquarium = glass.AddComponent<AquariumBehavior> ();
            GameObject water = Build.node ("water", null, 4.88f, 0.5f, LevelScenes.BASKET_Z);
            BoxCollider2D water_trigger = water.AddComponent<BoxCollider2D> ();
            water_trigger.isTrigger = true;
            water_trigger.size = new Vector2 (2f, 2f);
            AirWaterTrigger splash = water.AddComponent<AirWaterTrigger> ();
            splash.m_splash_prototype_small = s_splash_small;
            splash.m_splash_prototype_large = s_splash_large;
            water.AddComponent<WaterReport> ();
            // A ball in the fish tank: its achievement, with no other reaction.
            InteractiveElement fish_tank = water.AddComponent<InteractiveElement> ();
            fish_tank.direct_trigger_achievement = "here_fishy";
            fish_tank.m_interaction_triggers = new InteractiveElement.InteractionTrigger[0];
            GameObject broken = Build.node ("aquarium_broken", null, 4.88f, 0f, LevelScenes.BASKET_Z);
            broken.SetActive (false);
            aquarium.m_intact_pieces = new[] { Build.node ("aquarium_glass", glass), water };
            aquarium.m_destroyed_pieces = new[] { broken };
            pane ("aquarium_side", 6.1f).AddComponent<AquariumDestructionProxy> ().m_aquarium = aquarium;
            BasketBehavior chest = LevelScenes.basket ("aquarium_chest", 4.88f, 0f);
            chest.GetComponentInChildren<HitSensor> ().m_aquarium_target = aquarium;

            game.m_baskets = new[] { game.m_baskets[0], cup, chest };
            watch (new[] { sensor.m_cup_basket_root, aquarium.m_intact_pieces[0], water, broken }, body);
        }
    }
}
