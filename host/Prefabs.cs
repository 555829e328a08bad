// The prefabs the game loads from Resources: each throwable of the catalogue under Throwables/<name>, and the
// post-it hit effects under Effects/PostItParticles_1..6 (one per multiplier level); and those the HUD's fields hold:
// the store and level-select buttons, the unlock tag and the multiplier explosions.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    static class Prefabs
    {
        // What sets the throwables apart: weight, bounciness, how it is pushed by the wind, and fire.
        sealed class Kind
        {
            public BallBehavior.Weight weight = BallBehavior.Weight.light;
            public float restitution = 0.2f;
            public float wind_effectiveness = 1f;
            public bool flammable;
            public bool burning;
            public float destruction_impulse;
        }

        static readonly Dictionary<string, Kind> s_kinds = new Dictionary<string, Kind> {
            { "paper_ball", new Kind { flammable = true } },
            { "crushedcola", new Kind { restitution = 0.3f } },
            { "banana", new Kind { restitution = 0.1f } },
            { "football", new Kind { weight = BallBehavior.Weight.heavy, restitution = 0.6f } },
            { "tomato", new Kind { restitution = 0.05f } },
            { "stapler", new Kind { weight = BallBehavior.Weight.heavy, restitution = 0.1f } },
            { "watermelon", new Kind { weight = BallBehavior.Weight.heavy, restitution = 0.1f } },
            { "frisbee", new Kind { restitution = 0.3f, wind_effectiveness = 1.5f } },
            { "cola", new Kind { weight = BallBehavior.Weight.heavy } },
            { "bouncy_ball", new Kind { restitution = 0.9f } },
            { "rubberband_ball", new Kind { restitution = 0.8f } },
            { "ragdoll", new Kind { weight = BallBehavior.Weight.heavy } },
            { "burning_ball", new Kind { flammable = true, burning = true } },
            { "grenade", new Kind { weight = BallBehavior.Weight.explosive, restitution = 0.3f, destruction_impulse = 10f } },
            { "eight_ball", new Kind { weight = BallBehavior.Weight.heavy, restitution = 0.3f } },
            { "airplane", new Kind { flammable = true, restitution = 0.1f, wind_effectiveness = 1.5f } },
        };

        public static GameObject s_store_item;
        public static GameObject s_level_item;
        public static GameObject s_item_unlock;
        // The level-up explosions of the multiplier meter, 2x to 6x.
        public static GameObject[] s_multiplier_effects;
        // What a freeze spawns on the moving basket.
        public static GameObject s_freeze_effect;

        public static void register ()
        {
            foreach (GameInformation.ThrowableEntry entry in GameInformation.getThrowables ())
                EngineHost.RegisterPrefab ("Throwables/" + entry.throwable_name, throwable (entry));
            for (int i = 1; i <= 6; i++) {
                GameObject effect = EngineHost.RegisterPrefab ("Effects/PostItParticles_" + i, new GameObject ("PostItParticles_" + i));
                effect.AddComponent<ParticleSystem> ();
            }

            s_store_item = menuButton ("StoreItem", true);
            s_level_item = menuButton ("LevelSelectItem", false);
            s_item_unlock = EngineHost.RegisterPrefab (null, new GameObject ("ItemUnlockTag"));
            s_item_unlock.AddComponent<RectTransform> ();
            s_item_unlock.AddComponent<Animator> ();
            s_multiplier_effects = new GameObject[5];
            for (int i = 0; i < 5; i++)
                s_multiplier_effects[i] = EngineHost.RegisterPrefab (null, new GameObject ("MultiplierExplosion_" + (i + 2) + "x"));
            s_freeze_effect = EngineHost.RegisterPrefab (null, new GameObject ("FreezeEffect"));
        }

        // A menu button: its click goes to MenuButtonRelay.buttonPressed. A level button shows only its icon and title;
        // a store button also its description and its price (in paper points, or the store's price for a purchase).
        static GameObject menuButton (string name, bool store)
        {
            GameObject item = EngineHost.RegisterPrefab (null, new GameObject (name));
            item.AddComponent<RectTransform> ();
            MenuButtonRelay relay = item.AddComponent<MenuButtonRelay> ();
            item.AddComponent<Button> ().onClick.AddListener (relay.buttonPressed);
            relay.m_icon_image = Build.image ("Icon", item);
            relay.m_title = Build.text ("Title", item, "wildcard");
            relay.m_active_indicators = new[] { Build.image ("ActiveIndicator", item) };
            if (store) {
                relay.m_description = Build.text ("Description", item, "wildcard");
                relay.m_cost = Build.text ("Cost", item, "wildcard");
                relay.m_pp_cost = Build.text ("Price", item, "wildcard");
                relay.m_pp_cost.gameObject.SetActive (false);
                relay.m_paperpoints_icon = Build.image ("PaperPointsIcon", item);
                relay.m_disabled_overlay = Build.image ("DisabledOverlay", item);
                relay.m_sale_sticker = Build.image ("SaleSticker", item);
                relay.m_locked_icon = Build.image ("LockedIcon", item);
                relay.m_special_highlight = Build.image ("SpecialHighlight", item);
                relay.m_special_highlight.gameObject.SetActive (false);
            }
            return item;
        }

        // The ball: a PT2Ball flown by its script, with a 2D body and collider that the flight turns on, and a 3D
        // touch target (on a child, as the engine keeps 2D and 3D bodies apart) that the swipe's ray cast must hit.
        static GameObject throwable (GameInformation.ThrowableEntry entry)
        {
            Kind kind = s_kinds[entry.throwable_name];
            GameObject ball = EngineHost.RegisterPrefab (null, new GameObject (entry.throwable_name));
            PT2Ball behaviour = ball.AddComponent<PT2Ball> ();
            behaviour.m_properties = new BallBehavior.BallProperties {
                ball_type = entry.throwable_name,
                old_name = entry.old_name,
                icon_path = entry.icon,
                lstrings_path = entry.title.Key,
                prerequisite_achievement = entry.prerequisite_achievement,
                weight = kind.weight,
                restitution = kind.restitution,
                wind_effectiveness = kind.wind_effectiveness,
                flammable = kind.flammable,
                burning = kind.burning,
                destruction_impulse = kind.destruction_impulse,
                linear_damping = 0f,
                angular_damping = 0.05f,
                threshold_speed = 0.5f,
                final_timeout = 5f,
                time_between_impacts = 0.5f,
                point_multiplier = 1,
            };
            if (kind.destruction_impulse > 0f) {
                behaviour.m_properties.destruction_animation = EngineHost.RegisterPrefab (null, new GameObject ("destruction_effect"));
                behaviour.m_properties.destruction_scale = 1f;
            }

            behaviour.m_rigidbody = ball.AddComponent<Rigidbody2D> ();
            behaviour.m_rigidbody.isKinematic = true;
            CircleCollider2D collider = ball.AddComponent<CircleCollider2D> ();
            collider.enabled = false;
            behaviour.m_collider = collider;
            behaviour.m_animator = ball.AddComponent<Animator> ();

            GameObject fire = Build.node ("Fire", ball);
            fire.SetActive (false);
            behaviour.m_fire_particles = new[] { fire.AddComponent<ParticleSystem> () };

            GameObject touch = Build.node ("TouchTarget", ball);
            touch.tag = "ReadyBall";
            touch.AddComponent<BoxCollider> ();
            touch.AddComponent<Rigidbody> ();
            return ball;
        }
    }
}
