/*
 * Builds the game's static lookup tables each time Init runs: achievement medals, actor movement
 * and damage settings, toolbar tools and wearable gear, artifacts, per-species character traits,
 * hat sprites, NPC spaceships with repair costs, toggleable upgrades and tutorial goals. Each
 * table is first replaced by a fresh empty one and then filled with string-keyed entries. Almost
 * all art is pulled in through Godot's ResourceLoader with CacheMode.Reuse, so a path loaded more
 * than once yields the one cached resource. Order inside Init matters: equipment ids are read with
 * GetIDFromName only after the named tool has been added, and the artifact table reads tool ids,
 * so tools must be registered before artifacts.
 */
using System;
using MessagePack;

namespace Atomcraft
{
    public static partial class Data
    {
        /// <summary>
        /// Rebuilds every table from scratch on each call. A second call discards the previous
        /// contents, though any reference a caller still holds to an old table keeps that table's
        /// old entries. It must run before anything reads Data's tables or the *_EQUIPMENT_ID
        /// fields it assigns. ResourceLoader.Load blocks until each resource is ready, so all of
        /// this file's texture, sprite-frame and font loading happens inside this one call, on
        /// whichever frame makes it. Any failure to load a path therefore surfaces during Init, not
        /// when the asset is first drawn.
        /// </summary>
        public static void Init()
        {
            // Assigning a new empty table, rather than clearing the old one, ensures no
            // achievement from an earlier Init call survives into this one. In every entry below
            // the achievement constant serves as the table key, the Name and the LocId at once, so
            // all three always agree and renaming a constant changes all of them together.
            AchievementTypes = new();

            // The first eleven entries, DEMO_CRAFTING through DEMO_STAR, are the only achievements
            // in this table that set IsDemo to true; every later entry leaves IsDemo at its
            // default. Here the lit image is medal_crafting.png with no _on suffix, and only the
            // dark image carries _off.
            AchievementTypes.Add(Achievements.DEMO_CRAFTING,
                new AchievementType()
                {
                    Name = Achievements.DEMO_CRAFTING,
                    LocId = Achievements.DEMO_CRAFTING,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_crafting.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_crafting_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // Unlike the crafting medal above, both drill tier-one images carry explicit _on and
            // _off suffixes, so a new art file must copy whichever naming its entry actually
            // loads; the loader takes the path string exactly as written.
            AchievementTypes.Add(Achievements.DEMO_DRILL_1,
                new AchievementType()
                {
                    Name = Achievements.DEMO_DRILL_1,
                    LocId = Achievements.DEMO_DRILL_1,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_1_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_1_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // Second demo drill tier with its own on and off pair, so the two drill medals never
            // share a texture even though their paths differ by only one digit.
            AchievementTypes.Add(Achievements.DEMO_DRILL_2,
                new AchievementType()
                {
                    Name = Achievements.DEMO_DRILL_2,
                    LocId = Achievements.DEMO_DRILL_2,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_2_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_2_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // This demo laser entry loads medal_laser_on.png for its lit state, while LASER_RUBY
            // further down loads medal_laser.png. Both entries use medal_laser_off.png for the
            // dark state, and CacheMode.Reuse turns that repeated path into one shared texture
            // object.
            AchievementTypes.Add(Achievements.DEMO_LASER,
                new AchievementType()
                {
                    Name = Achievements.DEMO_LASER,
                    LocId = Achievements.DEMO_LASER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // medal_slug.png and medal_slug_off.png are loaded again by FRIEND_SLUG below. Because
            // of CacheMode.Reuse the later load returns the already cached textures instead of
            // reading the files a second time, so replacing either image file changes both medals.
            AchievementTypes.Add(Achievements.DEMO_SLUG,
                new AchievementType()
                {
                    Name = Achievements.DEMO_SLUG,
                    LocId = Achievements.DEMO_SLUG,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_slug.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_slug_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // Shares both of its images with FRIEND_ROBOT, which differs only in key, name,
            // localization id and the absence of the demo flag.
            AchievementTypes.Add(Achievements.DEMO_ROBOT,
                new AchievementType()
                {
                    Name = Achievements.DEMO_ROBOT,
                    LocId = Achievements.DEMO_ROBOT,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_robot.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_robot_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // medal_fireguy.png and its _off partner are used three times in this table: here, by
            // FIRESTARTER and by FRIEND_FIRE. All three entries end up holding the same cached
            // pair of textures.
            AchievementTypes.Add(Achievements.DEMO_FIREGUY,
                new AchievementType()
                {
                    Name = Achievements.DEMO_FIREGUY,
                    LocId = Achievements.DEMO_FIREGUY,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fireguy.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fireguy_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // Same artwork as FRIEND_SNOWMAN; the two achievements are told apart only by their
            // keys and by IsDemo, which this entry sets and the friend entry does not.
            AchievementTypes.Add(Achievements.DEMO_SNOWMAN,
                new AchievementType()
                {
                    Name = Achievements.DEMO_SNOWMAN,
                    LocId = Achievements.DEMO_SNOWMAN,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_snowman.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_snowman_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // Shares its on and off images with FRIEND_BEE, which is registered later without the
            // demo flag.
            AchievementTypes.Add(Achievements.DEMO_BEE,
                new AchievementType()
                {
                    Name = Achievements.DEMO_BEE,
                    LocId = Achievements.DEMO_BEE,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_bee.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_bee_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // Shares the medal_dog pair with FRIEND_DOG; the cache makes both entries reference
            // the same two textures.
            AchievementTypes.Add(Achievements.DEMO_DOG,
                new AchievementType()
                {
                    Name = Achievements.DEMO_DOG,
                    LocId = Achievements.DEMO_DOG,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_dog.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_dog_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // Last entry that sets IsDemo = true. Its star images are loaded by no other
            // achievement in this table, so changing them affects only this medal.
            AchievementTypes.Add(Achievements.DEMO_STAR,
                new AchievementType()
                {
                    Name = Achievements.DEMO_STAR,
                    LocId = Achievements.DEMO_STAR,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_star.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_star_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    IsDemo = true
                });

            // From here on entries omit IsDemo. The element-group medals follow a
            // medal_group_<group>.png plus medal_group_<group>_off.png naming pattern, one pair
            // per group, and no image is shared between groups.
            AchievementTypes.Add(Achievements.ALKALI_METALS,
                new AchievementType()
                {
                    Name = Achievements.ALKALI_METALS,
                    LocId = Achievements.ALKALI_METALS,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_alkali.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_alkali_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Its file names spell the group out as alkaline_earth_metals, longer than the
            // constant's own wording, so the path has to be matched to the art folder rather than
            // derived from the key.
            AchievementTypes.Add(Achievements.ALKALINE_EARTH_METALS,
                new AchievementType()
                {
                    Name = Achievements.ALKALINE_EARTH_METALS,
                    LocId = Achievements.ALKALINE_EARTH_METALS,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_alkaline_earth_metals.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_alkaline_earth_metals_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Transition metals group medal with its own on and off pair; no other achievement
            // loads these two files.
            AchievementTypes.Add(Achievements.TRANSITION_METALS,
                new AchievementType()
                {
                    Name = Achievements.TRANSITION_METALS,
                    LocId = Achievements.TRANSITION_METALS,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_transition_metals.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_transition_metals_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Post-transition metals group medal; the path repeats the group name in full in both
            // the lit and the dark file names.
            AchievementTypes.Add(Achievements.POST_TRANSITION_METALS,
                new AchievementType()
                {
                    Name = Achievements.POST_TRANSITION_METALS,
                    LocId = Achievements.POST_TRANSITION_METALS,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_post_transition_metals.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_post_transition_metals_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Metalloids group medal, loaded as its own pair from the same Art/Achievements folder
            // as every other medal.
            AchievementTypes.Add(Achievements.METALLOIDS,
                new AchievementType()
                {
                    Name = Achievements.METALLOIDS,
                    LocId = Achievements.METALLOIDS,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_metalloids.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_metalloids_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // The art files spell the group as reactive_non_metals with an extra underscore while
            // the constant is REACTIVE_NONMETALS, so the key and the path cannot be generated from
            // one another.
            AchievementTypes.Add(Achievements.REACTIVE_NONMETALS,
                new AchievementType()
                {
                    Name = Achievements.REACTIVE_NONMETALS,
                    LocId = Achievements.REACTIVE_NONMETALS,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_reactive_non_metals.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_reactive_non_metals_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Noble gases group medal with its own on and off pair.
            AchievementTypes.Add(Achievements.NOBLE_GASES,
                new AchievementType()
                {
                    Name = Achievements.NOBLE_GASES,
                    LocId = Achievements.NOBLE_GASES,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_noble_gases.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_noble_gases_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Lanthanides group medal; like all group medals it is registered without the demo
            // flag.
            AchievementTypes.Add(Achievements.LANTHANIDES,
                new AchievementType()
                {
                    Name = Achievements.LANTHANIDES,
                    LocId = Achievements.LANTHANIDES,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_lanthanides.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_lanthanides_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Actinides group medal, paired on and off images under the medal_group_ prefix.
            AchievementTypes.Add(Achievements.ACTINIDES,
                new AchievementType()
                {
                    Name = Achievements.ACTINIDES,
                    LocId = Achievements.ACTINIDES,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_actinides.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_actinides_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Last of the nine group medals; the synthetic pair is not reused elsewhere in the
            // table.
            AchievementTypes.Add(Achievements.SYNTHETIC,
                new AchievementType()
                {
                    Name = Achievements.SYNTHETIC,
                    LocId = Achievements.SYNTHETIC,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_synthetic.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_group_synthetic_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Backpack medals run from 2 to 5; the table holds no BACKPACK_1 entry, so a lookup
            // for such a key finds nothing here. Each level has its own on and off image.
            AchievementTypes.Add(Achievements.BACKPACK_2,
                new AchievementType()
                {
                    Name = Achievements.BACKPACK_2,
                    LocId = Achievements.BACKPACK_2,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_2.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_2_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Backpack level three, own image pair.
            AchievementTypes.Add(Achievements.BACKPACK_3,
                new AchievementType()
                {
                    Name = Achievements.BACKPACK_3,
                    LocId = Achievements.BACKPACK_3,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_3.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_3_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Backpack level four, own image pair.
            AchievementTypes.Add(Achievements.BACKPACK_4,
                new AchievementType()
                {
                    Name = Achievements.BACKPACK_4,
                    LocId = Achievements.BACKPACK_4,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_4.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_4_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Backpack level five, the highest backpack medal registered in this table.
            AchievementTypes.Add(Achievements.BACKPACK_5,
                new AchievementType()
                {
                    Name = Achievements.BACKPACK_5,
                    LocId = Achievements.BACKPACK_5,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_5.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_backpack_5_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Blender medal; the tool table below registers a matching "Blender Gun" tool, but the
            // two tables are filled and keyed independently.
            AchievementTypes.Add(Achievements.BLENDER,
                new AchievementType()
                {
                    Name = Achievements.BLENDER,
                    LocId = Achievements.BLENDER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_blender.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_blender_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Crowbar medal with its own image pair.
            AchievementTypes.Add(Achievements.CROWBAR,
                new AchievementType()
                {
                    Name = Achievements.CROWBAR,
                    LocId = Achievements.CROWBAR,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_crowbar.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_crowbar_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Electrolyzer medal with its own image pair.
            AchievementTypes.Add(Achievements.ELECTROLYZER,
                new AchievementType()
                {
                    Name = Achievements.ELECTROLYZER,
                    LocId = Achievements.ELECTROLYZER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electrolyzer.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electrolyzer_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Reuses the fireguy artwork rather than a firestarter-specific file, so it renders
            // identically to DEMO_FIREGUY and FRIEND_FIRE.
            AchievementTypes.Add(Achievements.FIRESTARTER,
                new AchievementType()
                {
                    Name = Achievements.FIRESTARTER,
                    LocId = Achievements.FIRESTARTER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fireguy.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fireguy_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Hammer medal with its own image pair.
            AchievementTypes.Add(Achievements.HAMMER,
                new AchievementType()
                {
                    Name = Achievements.HAMMER,
                    LocId = Achievements.HAMMER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_hammer.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_hammer_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Rocket launcher medal with its own image pair.
            AchievementTypes.Add(Achievements.ROCKET_LAUNCHER,
                new AchievementType()
                {
                    Name = Achievements.ROCKET_LAUNCHER,
                    LocId = Achievements.ROCKET_LAUNCHER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_rocket_launcher.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_rocket_launcher_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Particle accelerator medal with its own image pair.
            AchievementTypes.Add(Achievements.PARTICLE_ACCELERATOR,
                new AchievementType()
                {
                    Name = Achievements.PARTICLE_ACCELERATOR,
                    LocId = Achievements.PARTICLE_ACCELERATOR,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_particle_accelerator.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_particle_accelerator_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // First of eight drill material medals: copper, iron, steel, cobalt, vanadium,
            // tungsten, silicon and diamond, each loading a medal_drill_<material> pair that no
            // other entry shares.
            AchievementTypes.Add(Achievements.DRILL_COPPER,
                new AchievementType()
                {
                    Name = Achievements.DRILL_COPPER,
                    LocId = Achievements.DRILL_COPPER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_copper.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_copper_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Iron drill medal, own image pair.
            AchievementTypes.Add(Achievements.DRILL_IRON,
                new AchievementType()
                {
                    Name = Achievements.DRILL_IRON,
                    LocId = Achievements.DRILL_IRON,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_iron.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_iron_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Steel drill medal, own image pair.
            AchievementTypes.Add(Achievements.DRILL_STEEL,
                new AchievementType()
                {
                    Name = Achievements.DRILL_STEEL,
                    LocId = Achievements.DRILL_STEEL,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_steel.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_steel_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Cobalt drill medal, own image pair.
            AchievementTypes.Add(Achievements.DRILL_COBALT,
                new AchievementType()
                {
                    Name = Achievements.DRILL_COBALT,
                    LocId = Achievements.DRILL_COBALT,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_cobalt.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_cobalt_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Vanadium drill medal, own image pair.
            AchievementTypes.Add(Achievements.DRILL_VANADIUM,
                new AchievementType()
                {
                    Name = Achievements.DRILL_VANADIUM,
                    LocId = Achievements.DRILL_VANADIUM,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_vanadium.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_vanadium_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Tungsten drill medal, own image pair.
            AchievementTypes.Add(Achievements.DRILL_TUNGSTEN,
                new AchievementType()
                {
                    Name = Achievements.DRILL_TUNGSTEN,
                    LocId = Achievements.DRILL_TUNGSTEN,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_tungsten.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_tungsten_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Silicon drill medal, own image pair.
            AchievementTypes.Add(Achievements.DRILL_SILICON,
                new AchievementType()
                {
                    Name = Achievements.DRILL_SILICON,
                    LocId = Achievements.DRILL_SILICON,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_silicon.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_silicon_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Diamond drill medal, the last of the drill material series.
            AchievementTypes.Add(Achievements.DRILL_DIAMOND,
                new AchievementType()
                {
                    Name = Achievements.DRILL_DIAMOND,
                    LocId = Achievements.DRILL_DIAMOND,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_diamond.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_drill_diamond_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Ruby is the only gem laser whose lit image is the plain medal_laser.png. All seven
            // gem lasers, ruby through diamond, use the single medal_laser_off.png for their dark
            // state, so they look identical until unlocked.
            AchievementTypes.Add(Achievements.LASER_RUBY,
                new AchievementType()
                {
                    Name = Achievements.LASER_RUBY,
                    LocId = Achievements.LASER_RUBY,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Own lit image for beryl, shared dark image with the other gem lasers and DEMO_LASER.
            AchievementTypes.Add(Achievements.LASER_BERYL,
                new AchievementType()
                {
                    Name = Achievements.LASER_BERYL,
                    LocId = Achievements.LASER_BERYL,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_beryl.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Own lit image for topaz, shared dark image.
            AchievementTypes.Add(Achievements.LASER_TOPAZ,
                new AchievementType()
                {
                    Name = Achievements.LASER_TOPAZ,
                    LocId = Achievements.LASER_TOPAZ,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_topaz.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Own lit image for emerald, shared dark image.
            AchievementTypes.Add(Achievements.LASER_EMERALD,
                new AchievementType()
                {
                    Name = Achievements.LASER_EMERALD,
                    LocId = Achievements.LASER_EMERALD,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_emerald.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Own lit image for sapphire, shared dark image.
            AchievementTypes.Add(Achievements.LASER_SAPPHIRE,
                new AchievementType()
                {
                    Name = Achievements.LASER_SAPPHIRE,
                    LocId = Achievements.LASER_SAPPHIRE,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_sapphire.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Own lit image for amethyst, shared dark image.
            AchievementTypes.Add(Achievements.LASER_AMETHYST,
                new AchievementType()
                {
                    Name = Achievements.LASER_AMETHYST,
                    LocId = Achievements.LASER_AMETHYST,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_amethyst.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Own lit image for diamond, shared dark image; the last gem laser entry.
            AchievementTypes.Add(Achievements.LASER_DIAMOND,
                new AchievementType()
                {
                    Name = Achievements.LASER_DIAMOND,
                    LocId = Achievements.LASER_DIAMOND,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_diamond.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_laser_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Help medal pair, separate from HELP_SINGLE's images.
            AchievementTypes.Add(Achievements.HELP_ALL,
                new AchievementType()
                {
                    Name = Achievements.HELP_ALL,
                    LocId = Achievements.HELP_ALL,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_help_all.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_help_all_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Single-help medal with its own on and off files.
            AchievementTypes.Add(Achievements.HELP_SINGLE,
                new AchievementType()
                {
                    Name = Achievements.HELP_SINGLE,
                    LocId = Achievements.HELP_SINGLE,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_help_single.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_help_single_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Cooking medal with its own image pair.
            AchievementTypes.Add(Achievements.COOKING,
                new AchievementType()
                {
                    Name = Achievements.COOKING,
                    LocId = Achievements.COOKING,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_cooking.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_cooking_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Material guide medal with its own image pair.
            AchievementTypes.Add(Achievements.MATERIAL_GUIDE,
                new AchievementType()
                {
                    Name = Achievements.MATERIAL_GUIDE,
                    LocId = Achievements.MATERIAL_GUIDE,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_material_guide.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_material_guide_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Pixel crafting medal; note this is a separate entry and separate art from the
            // DEMO_CRAFTING medal at the top.
            AchievementTypes.Add(Achievements.PIXEL_CRAFTING,
                new AchievementType()
                {
                    Name = Achievements.PIXEL_CRAFTING,
                    LocId = Achievements.PIXEL_CRAFTING,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_pixel_crafting.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_pixel_crafting_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // The key is FRIEND_ALL but the files are named medal_all_friends, with the words in
            // the other order; the path must stay as written to find the art.
            AchievementTypes.Add(Achievements.FRIEND_ALL,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_ALL,
                    LocId = Achievements.FRIEND_ALL,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_all_friends.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_all_friends_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // The three electricity medals each have their own lit image but all load
            // medal_electricity_off.png as the dark state, which the cache resolves to one
            // texture.
            AchievementTypes.Add(Achievements.ELECTRICITY_1,
                new AchievementType()
                {
                    Name = Achievements.ELECTRICITY_1,
                    LocId = Achievements.ELECTRICITY_1,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electricity_1.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electricity_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Second electricity tier; shares the dark image with tiers one and three.
            AchievementTypes.Add(Achievements.ELECTRICITY_2,
                new AchievementType()
                {
                    Name = Achievements.ELECTRICITY_2,
                    LocId = Achievements.ELECTRICITY_2,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electricity_2.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electricity_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Third electricity tier; shares the dark image with tiers one and two.
            AchievementTypes.Add(Achievements.ELECTRICITY_3,
                new AchievementType()
                {
                    Name = Achievements.ELECTRICITY_3,
                    LocId = Achievements.ELECTRICITY_3,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electricity_3.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_electricity_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Recipe medals use the dish name alone for their files, medal_cake here, without a
            // recipe_ prefix.
            AchievementTypes.Add(Achievements.RECIPE_CAKE,
                new AchievementType()
                {
                    Name = Achievements.RECIPE_CAKE,
                    LocId = Achievements.RECIPE_CAKE,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_cake.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_cake_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Pancakes recipe medal with its own image pair.
            AchievementTypes.Add(Achievements.RECIPE_PANCAKES,
                new AchievementType()
                {
                    Name = Achievements.RECIPE_PANCAKES,
                    LocId = Achievements.RECIPE_PANCAKES,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_pancakes.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_pancakes_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Hamburger recipe medal with its own image pair.
            AchievementTypes.Add(Achievements.RECIPE_HAMBURGER,
                new AchievementType()
                {
                    Name = Achievements.RECIPE_HAMBURGER,
                    LocId = Achievements.RECIPE_HAMBURGER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_hamburger.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_hamburger_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Ice cream recipe medal with its own image pair.
            AchievementTypes.Add(Achievements.RECIPE_ICE_CREAM,
                new AchievementType()
                {
                    Name = Achievements.RECIPE_ICE_CREAM,
                    LocId = Achievements.RECIPE_ICE_CREAM,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ice_cream.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ice_cream_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Fried chicken recipe medal with its own image pair.
            AchievementTypes.Add(Achievements.RECIPE_FRIED_CHICKEN,
                new AchievementType()
                {
                    Name = Achievements.RECIPE_FRIED_CHICKEN,
                    LocId = Achievements.RECIPE_FRIED_CHICKEN,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fried_chicken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fried_chicken_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Uses the same medal_slug pair as DEMO_SLUG, so both medals render identically; only
            // key, name and demo flag differ.
            AchievementTypes.Add(Achievements.FRIEND_SLUG,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_SLUG,
                    LocId = Achievements.FRIEND_SLUG,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_slug.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_slug_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Uses the same medal_bee pair as DEMO_BEE.
            AchievementTypes.Add(Achievements.FRIEND_BEE,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_BEE,
                    LocId = Achievements.FRIEND_BEE,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_bee.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_bee_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // The key says FIRE but the art is the fireguy pair also used by DEMO_FIREGUY and
            // FIRESTARTER.
            AchievementTypes.Add(Achievements.FRIEND_FIRE,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_FIRE,
                    LocId = Achievements.FRIEND_FIRE,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fireguy.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_fireguy_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Uses the same medal_snowman pair as DEMO_SNOWMAN.
            AchievementTypes.Add(Achievements.FRIEND_SNOWMAN,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_SNOWMAN,
                    LocId = Achievements.FRIEND_SNOWMAN,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_snowman.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_snowman_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Mushroom has no demo counterpart, so this is the only entry loading the
            // medal_mushroom images.
            AchievementTypes.Add(Achievements.FRIEND_MUSHROOM,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_MUSHROOM,
                    LocId = Achievements.FRIEND_MUSHROOM,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_mushroom.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_mushroom_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Uses the same medal_robot pair as DEMO_ROBOT.
            AchievementTypes.Add(Achievements.FRIEND_ROBOT,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_ROBOT,
                    LocId = Achievements.FRIEND_ROBOT,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_robot.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_robot_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Uses the same medal_dog pair as DEMO_DOG.
            AchievementTypes.Add(Achievements.FRIEND_DOG,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_DOG,
                    LocId = Achievements.FRIEND_DOG,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_dog.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_dog_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Reaper, like mushroom, has no demo counterpart; its images are loaded only here.
            AchievementTypes.Add(Achievements.FRIEND_REAPER,
                new AchievementType()
                {
                    Name = Achievements.FRIEND_REAPER,
                    LocId = Achievements.FRIEND_REAPER,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_reaper.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_reaper_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Seven row medals, ROW_1 to ROW_7, follow, each with a numbered medal_row_<n> pair.
            AchievementTypes.Add(Achievements.ROW_1,
                new AchievementType()
                {
                    Name = Achievements.ROW_1,
                    LocId = Achievements.ROW_1,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_1.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_1_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Row two, own image pair.
            AchievementTypes.Add(Achievements.ROW_2,
                new AchievementType()
                {
                    Name = Achievements.ROW_2,
                    LocId = Achievements.ROW_2,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_2.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_2_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Row three, own image pair.
            AchievementTypes.Add(Achievements.ROW_3,
                new AchievementType()
                {
                    Name = Achievements.ROW_3,
                    LocId = Achievements.ROW_3,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_3.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_3_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Row four, own image pair.
            AchievementTypes.Add(Achievements.ROW_4,
                new AchievementType()
                {
                    Name = Achievements.ROW_4,
                    LocId = Achievements.ROW_4,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_4.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_4_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Row five, own image pair.
            AchievementTypes.Add(Achievements.ROW_5,
                new AchievementType()
                {
                    Name = Achievements.ROW_5,
                    LocId = Achievements.ROW_5,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_5.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_5_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Row six, own image pair.
            AchievementTypes.Add(Achievements.ROW_6,
                new AchievementType()
                {
                    Name = Achievements.ROW_6,
                    LocId = Achievements.ROW_6,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_6.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_6_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Row seven, the last row medal.
            AchievementTypes.Add(Achievements.ROW_7,
                new AchievementType()
                {
                    Name = Achievements.ROW_7,
                    LocId = Achievements.ROW_7,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_7.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_row_7_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // The dark image is medal_blast_off_off.png: the blast_off stem followed by the usual
            // _off suffix, so the path has to keep the doubled word to find the file.
            AchievementTypes.Add(Achievements.ENDING_BLAST_OFF,
                new AchievementType()
                {
                    Name = Achievements.ENDING_BLAST_OFF,
                    LocId = Achievements.ENDING_BLAST_OFF,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_blast_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_blast_off_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Three numbered ending medals follow, each with its own on and off pair.
            AchievementTypes.Add(Achievements.ENDING_1,
                new AchievementType()
                {
                    Name = Achievements.ENDING_1,
                    LocId = Achievements.ENDING_1,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ending_1.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ending_1_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Second ending medal, own image pair.
            AchievementTypes.Add(Achievements.ENDING_2,
                new AchievementType()
                {
                    Name = Achievements.ENDING_2,
                    LocId = Achievements.ENDING_2,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ending_2.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ending_2_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Third ending medal and the last achievement registered.
            AchievementTypes.Add(Achievements.ENDING_3,
                new AchievementType()
                {
                    Name = Achievements.ENDING_3,
                    LocId = Achievements.ENDING_3,
                    Medal_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ending_3.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Medal_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Achievements/medal_ending_3_off.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                });

            // Settings block used only by the Bat actor below. It disables gravity, needs no
            // oxygen, sets MaxJetpackSpeed to zero and deals 200 contact damage tagged Bit. Swim
            // and drown immersion are both 1. Like every creature block here it caps ambient heat
            // damage at 200 per second and contact heat damage at 2000, ten times the 200 given to
            // the humanoid entries.
            ActorSettings engineerSettings = new()
            {
                MaxHP = 50,
                InvulnerabilityDuration = 0.5f,
                NeedsOxygen = false,
                Acceleration = 30f,
                MaxLeftRightAcceleration = 30f,
                MaxJumpAcceleration = 600f,
                SwimAcceleration = 10f,
                MaxJetpackSpeed = 0.0f,
                MaxLateralSpeed = 160f,
                MaxRiseSpeed = 300f,
                MaxFallSpeed = 300f,
                MaxSwimSpeed = 20f,
                AirBrakeRate = 0.95f,
                SwimImmersionLevel = 1,
                DrownImmersionLevel = 1,
                ContactDamageToPlayer = 200,
                ContactDamageCause = CauseOfHealthChange.Bit,
                DespawnTimeWhenUnseen = 30.0f,
                NoGravity = true,
                AmbientHeatMaxDamagePerSecond = 200,
                ContactHeatMaxDamagePerSecond = 2000
            };
        
            // Settings block used only by the Chicken actor. One hit point, needs oxygen, sleeps
            // at night, can be picked up, and deals no contact damage with cause None. Compared
            // with the block after it, it accelerates faster (15 against 10), jumps harder (300
            // against 100) and falls slower (500 against 600).
            ActorSettings engineerRobotSettings = new()
            {
                MaxHP = 1,
                InvulnerabilityDuration = 0.5f,
                NeedsOxygen = true,
                Acceleration = 15f,
                MaxLeftRightAcceleration = 7.5f,
                MaxJumpAcceleration = 300f,
                SwimAcceleration = 20f,
                MaxJetpackSpeed = 0.0f,
                MaxLateralSpeed = 300f,
                MaxRiseSpeed = 400f,
                MaxFallSpeed = 500f,
                MaxSwimSpeed = 15f,
                AirBrakeRate = 0.95f,
                SwimImmersionLevel = 3,
                DrownImmersionLevel = 3,
                ContactDamageToPlayer = 0,
                ContactDamageCause = CauseOfHealthChange.None,
                SleepsAtNight = true,
                DespawnTimeWhenUnseen = 30.0f,
                AmbientHeatMaxDamagePerSecond = 200,
                ContactHeatMaxDamagePerSecond = 2000,
                CanBePickedUp = true
            };

            // Settings block used only by the Cow actor. It mirrors the Chicken block's flags but
            // is slower everywhere except falling: acceleration 10, side acceleration 5, lateral
            // cap 200 and swim cap 10, with immersion levels raised to 4.
            ActorSettings engineerRobotBSettings = new()
            {
                MaxHP = 1,
                InvulnerabilityDuration = 0.5f,
                NeedsOxygen = true,
                Acceleration = 10f,
                MaxLeftRightAcceleration = 5f,
                MaxJumpAcceleration = 100f,
                SwimAcceleration = 20f,
                MaxJetpackSpeed = 0.0f,
                MaxLateralSpeed = 200f,
                MaxRiseSpeed = 300f,
                MaxFallSpeed = 600f,
                MaxSwimSpeed = 10f,
                AirBrakeRate = 0.95f,
                SwimImmersionLevel = 4,
                DrownImmersionLevel = 4,
                ContactDamageToPlayer = 0,
                ContactDamageCause = CauseOfHealthChange.None,
                SleepsAtNight = true,
                DespawnTimeWhenUnseen = 30.0f,
                AmbientHeatMaxDamagePerSecond = 200,
                ContactHeatMaxDamagePerSecond = 2000,
                CanBePickedUp = true
            };

            // Settings block shared by all six coloured slime actors, so editing it changes every
            // one of them at once. 100 hit points, 10 contact damage tagged Slimed, no oxygen
            // needed, swim and drown at immersion 5, and CanBePickedUp set.
            ActorSettings slugy1Settings = new ()
            {
                MaxHP = 100,
                InvulnerabilityDuration = 0.5f,
                NeedsOxygen= false,
                Acceleration = 20f,
                MaxLeftRightAcceleration = 10f,
                MaxJumpAcceleration = 600f,
                SwimAcceleration = 10f,
                MaxJetpackSpeed = 0.0f,
                MaxLateralSpeed = 320f,
                MaxRiseSpeed = 600f,
                MaxFallSpeed = 600f,
                MaxSwimSpeed = 20f,
                AirBrakeRate = 0.95f,
                SwimImmersionLevel = 5,
                DrownImmersionLevel = 5,
                ContactDamageToPlayer = 10,
                ContactDamageCause = CauseOfHealthChange.Slimed,
                DespawnTimeWhenUnseen = 30.0f,
                AmbientHeatMaxDamagePerSecond = 200,
                ContactHeatMaxDamagePerSecond = 2000,
                CanBePickedUp = true
            };

            // Used only by Big Green Slime. Movement values match the small slime block exactly,
            // but MaxHP and ContactDamageToPlayer both rise to 400, and CanBePickedUp is not set,
            // so it keeps that property's default.
            ActorSettings slugy2Settings = new()
            {
                MaxHP = 400,
                InvulnerabilityDuration = 0.5f,
                NeedsOxygen = false,
                Acceleration = 20f,
                MaxLeftRightAcceleration = 10f,
                MaxJumpAcceleration = 600f,
                SwimAcceleration = 10f,
                MaxJetpackSpeed = 0.0f,
                MaxLateralSpeed = 320f,
                MaxRiseSpeed = 600f,
                MaxFallSpeed = 600f,
                MaxSwimSpeed = 20f,
                AirBrakeRate = 0.95f,
                SwimImmersionLevel = 5,
                DrownImmersionLevel = 5,
                ContactDamageToPlayer = 400,
                ContactDamageCause = CauseOfHealthChange.Slimed,
                DespawnTimeWhenUnseen = 30.0f,
                AmbientHeatMaxDamagePerSecond = 200,
                ContactHeatMaxDamagePerSecond = 2000
            };

            // Used only by the Ghost. Gravity is off and contact damage is 200 tagged Haunted.
            // Unlike the blocks above it sets neither SwimImmersionLevel nor DrownImmersionLevel,
            // so both keep ActorSettings' default values.
            ActorSettings ghostSettings = new()
            {
                MaxHP = 100,
                InvulnerabilityDuration = 0.5f,
                NeedsOxygen = false,
                Acceleration = 20f,
                MaxLeftRightAcceleration = 10f,
                MaxJumpAcceleration = 600f,
                SwimAcceleration = 10f,
                MaxJetpackSpeed = 0.0f,
                MaxLateralSpeed = 320f,
                MaxRiseSpeed = 600f,
                MaxFallSpeed = 600f,
                MaxSwimSpeed = 20f,
                AirBrakeRate = 0.95f,
                ContactDamageToPlayer = 200,
                ContactDamageCause = CauseOfHealthChange.Haunted,
                DespawnTimeWhenUnseen = 30.0f,
                NoGravity = true,
                AmbientHeatMaxDamagePerSecond = 200,
                ContactHeatMaxDamagePerSecond = 2000
            };

            // Same values as the ghost block except MaxHP 500 and the Eaten damage cause. It is
            // handed to both Dragon Head and Dragon Body, so the two parts share one set of
            // numbers.
            ActorSettings dragonHeadSettings = new()
            {
                MaxHP = 500,
                InvulnerabilityDuration = 0.5f,
                NeedsOxygen = false,
                Acceleration = 20f,
                MaxLeftRightAcceleration = 10f,
                MaxJumpAcceleration = 600f,
                SwimAcceleration = 10f,
                MaxJetpackSpeed = 0.0f,
                MaxLateralSpeed = 320f,
                MaxRiseSpeed = 600f,
                MaxFallSpeed = 600f,
                MaxSwimSpeed = 20f,
                AirBrakeRate = 0.95f,
                ContactDamageToPlayer = 200,
                ContactDamageCause = CauseOfHealthChange.Eaten,
                DespawnTimeWhenUnseen = 30.0f,
                NoGravity = true,
                AmbientHeatMaxDamagePerSecond = 200,
                ContactHeatMaxDamagePerSecond = 2000
            };

            // Actor table keyed by the same string that goes into Name. The ten humanoid entries
            // come first, each building its own settings inline; the creature entries after them
            // reuse the local blocks defined above and are the only ones that set LocId.
            ActorTypes = new();
            // The only entry that uses Prefabs.Avatar. Its settings differ from the creature
            // blocks in AirBrakeRate (0.1 against 0.95), a real jetpack cap of 320, a swim cap of
            // 240 and contact heat damage capped at 200. The integer 1 for InvulnerabilityDuration
            // converts implicitly, just as 0.5f does in the creature blocks.
            ActorTypes.Add("Avatar",new ActorType()
            {
                Name = "Avatar",
                Prefab = Prefabs.Avatar,
                Settings = new()
                    {
                        MaxHP = 2000,
                        InvulnerabilityDuration = 1,
                        NeedsOxygen = true,
                        Acceleration = 24f,
                        MaxLeftRightAcceleration = 48f,
                        MaxJumpAcceleration = 150f,
                        SwimAcceleration = 12f,
                        AirBrakeRate = 0.1f,
                        MaxJetpackSpeed = 320f,
                        MaxLateralSpeed = 320f,
                        MaxRiseSpeed = 600f,
                        MaxFallSpeed = 600f,
                        MaxSwimSpeed = 240f,
                        SwimImmersionLevel = 5,
                        DrownImmersionLevel = 5,
                        AmbientHeatMaxDamagePerSecond = 200,
                        ContactHeatMaxDamagePerSecond = 200
                    }
            });
            // Same numbers as Avatar, field for field, but built as a separate new() object, so
            // changing this entry's settings leaves Avatar and the other NPCs untouched. Every NPC
            // entry uses Prefabs.NPC.
            ActorTypes.Add("Human NPC", new ActorType()
            {
                Name = "Human NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Identical values to Human NPC; a distinct settings object, so the slug NPC can be
            // retuned on its own.
            ActorTypes.Add("Slug NPC", new ActorType()
            {
                Name = "Slug NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Identical values to the other NPCs, including NeedsOxygen = true; per-species
            // breathing differences live in CharacterTypeSettings further down, not here.
            ActorTypes.Add("Robot NPC", new ActorType()
            {
                Name = "Robot NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Identical values to the other NPCs, with the same 200-per-second ambient and contact
            // heat caps.
            ActorTypes.Add("Fire NPC", new ActorType()
            {
                Name = "Fire NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Identical values to the other NPCs; 2000 hit points and one second of
            // invulnerability.
            ActorTypes.Add("Mushroom NPC", new ActorType()
            {
                Name = "Mushroom NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Identical values to the other NPCs; swim and drown immersion both 5.
            ActorTypes.Add("Snowman NPC", new ActorType()
            {
                Name = "Snowman NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Identical values to the other NPCs; lateral, jetpack cap 320, rise and fall caps
            // 600.
            ActorTypes.Add("Dog NPC", new ActorType()
            {
                Name = "Dog NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Identical values to the other NPCs; acceleration 24 and side acceleration 48.
            ActorTypes.Add("Bee NPC", new ActorType()
            {
                Name = "Bee NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            // Last humanoid entry, identical values to the rest; nine NPC entries plus Avatar make
            // ten inline settings objects.
            ActorTypes.Add("Reaper NPC", new ActorType()
            {
                Name = "Reaper NPC",
                Prefab = Prefabs.NPC,
                Settings = new()
                {
                    MaxHP = 2000,
                    InvulnerabilityDuration = 1,
                    NeedsOxygen = true,
                    Acceleration = 24f,
                    MaxLeftRightAcceleration = 48f,
                    MaxJumpAcceleration = 150f,
                    SwimAcceleration = 12f,
                    AirBrakeRate = 0.1f,
                    MaxJetpackSpeed = 320f,
                    MaxLateralSpeed = 320f,
                    MaxRiseSpeed = 600f,
                    MaxFallSpeed = 600f,
                    MaxSwimSpeed = 240f,
                    SwimImmersionLevel = 5,
                    DrownImmersionLevel = 5,
                    AmbientHeatMaxDamagePerSecond = 200,
                    ContactHeatMaxDamagePerSecond = 200
                }
            });
            
            // Creature entries from here on set LocId to an AI_ key, which the humanoid entries
            // above never do. The Bat takes the gravity-free block defined first.
            ActorTypes.Add("Bat", new ActorType()
            {
                Name = "Bat",
                LocId = "AI_BAT",
                Prefab = Prefabs.AI_Bat,
                Settings = engineerSettings
            });
            // Chicken takes the faster of the two one-hit-point, pick-up-able blocks.
            ActorTypes.Add("Chicken", new ActorType()
            {
                Name = "Chicken",
                LocId = "AI_CHICKEN",
                Prefab = Prefabs.AI_Chicken,
                Settings = engineerRobotSettings
            });
            // Cow takes the slower one-hit-point block with immersion level 4.
            ActorTypes.Add("Cow", new ActorType()
            {
                Name = "Cow",
                LocId = "AI_COW",
                Prefab = Prefabs.AI_Cow,
                Settings = engineerRobotBSettings
            });
            // First of six slimes that all point at the same slugy1Settings value; only the key,
            // Name, LocId and prefab differ between them.
            ActorTypes.Add("Red Slime", new ActorType()
            {
                Name = "Red Slime",
                LocId = "AI_SLIME_RED",
                Prefab = Prefabs.AI_RedSlime,
                Settings = slugy1Settings
            });
            // Orange slime, same shared small-slime settings.
            ActorTypes.Add("Orange Slime", new ActorType()
            {
                Name = "Orange Slime",
                LocId = "AI_SLIME_ORANGE",
                Prefab = Prefabs.AI_OrangeSlime,
                Settings = slugy1Settings
            });
            // Yellow slime, same shared small-slime settings.
            ActorTypes.Add("Yellow Slime", new ActorType()
            {
                Name = "Yellow Slime",
                LocId = "AI_SLIME_YELLOW",
                Prefab = Prefabs.AI_YellowSlime,
                Settings = slugy1Settings
            });
            // Green slime, same shared small-slime settings; the large green slime below uses a
            // different block.
            ActorTypes.Add("Green Slime", new ActorType()
            {
                Name = "Green Slime",
                LocId = "AI_SLIME_GREEN",
                Prefab = Prefabs.AI_GreenSlime,
                Settings = slugy1Settings
            });
            // Blue slime, same shared small-slime settings.
            ActorTypes.Add("Blue Slime", new ActorType()
            {
                Name = "Blue Slime",
                LocId = "AI_SLIME_BLUE",
                Prefab = Prefabs.AI_BlueSlime,
                Settings = slugy1Settings
            });
            // Purple slime, last of the six sharing the small-slime block.
            ActorTypes.Add("Purple Slime", new ActorType()
            {
                Name = "Purple Slime",
                LocId = "AI_SLIME_PURPLE",
                Prefab = Prefabs.AI_PurpleSlime,
                Settings = slugy1Settings
            });
            // Uses the 400-hit-point block, the only actor that does.
            ActorTypes.Add("Big Green Slime", new ActorType()
            {
                Name = "Big Green Slime",
                LocId = "AI_BIG_SLIME_GREEN",
                Prefab = Prefabs.AI_BigGreenSlime,
                Settings = slugy2Settings
            });
            // Gravity-free actor with the Haunted contact damage block.
            ActorTypes.Add("Ghost", new ActorType()
            {
                Name = "Ghost",
                LocId = "AI_GHOST",
                Prefab = Prefabs.AI_Ghost,
                Settings = ghostSettings
            });
            // Head of the dragon, 500 hit points and Eaten contact damage.
            ActorTypes.Add("Dragon Head", new ActorType()
            {
                Name = "Dragon Head",
                LocId = "AI_DRAGON_HEAD",
                Prefab = Prefabs.AI_Dragon_Head,
                Settings = dragonHeadSettings
            });
            // Reuses dragonHeadSettings rather than a block of its own, so the body has the head's
            // 500 hit points and Eaten damage cause; giving it different values needs a separate
            // settings object.
            ActorTypes.Add("Dragon Body", new ActorType()
            {
                Name = "Dragon Body",
                LocId = "AI_DRAGON_BODY",
                Prefab = Prefabs.AI_Dragon_Body,
                Settings = dragonHeadSettings
            });

            // Tool and equipment table. Besides Add it provides GetIDFromName, which this method
            // calls only after the named tool has been added. Entries go in groups: toolbar tools,
            // placeable creatures, artifacts, hats, foods, then the two cloud seeds, Rocket and
            // Nuke. Every key matches its Name and no key is repeated within this table.
            ToolTypes = new();

            // HelpString is a literal English hint stored beside LocId, which names a localization
            // key; the two are set independently. The hand uses Position targeting and has the
            // same hint as the Gravity Glove.
            ToolTypes.Add("Hand", new()
            {
                Name = "Hand",
                LocId = "TOOL_HAND",
                HelpString = "LMB - pick up, RMB - drop",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_hand.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // The only early tool without a HelpString, so that property keeps its default; it
            // uses Angle targeting.
            ToolTypes.Add("Axe",new()
            {
                Name = "Axe",
                LocId = "TOOL_AXE",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_axe.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // The drill carries two parallel arrays, LocIds and ToolbarIcons, with nine entries
            // each in the same order, level 2 up to level 10. Adding or removing a level means
            // editing both arrays so they stay the same length and order. UpgradeName ties it to
            // the "Drill" upgrade name, and the plain LocId and ToolbarIcon stay set alongside the
            // arrays.
            ToolTypes.Add("Drill", new()
            {
                Name = "Drill",
                LocIds = new string[] { "TOOL_DRILL_LEVEL_2", "TOOL_DRILL_LEVEL_3", "TOOL_DRILL_LEVEL_4", "TOOL_DRILL_LEVEL_5", "TOOL_DRILL_LEVEL_6", "TOOL_DRILL_LEVEL_7", "TOOL_DRILL_LEVEL_8", "TOOL_DRILL_LEVEL_9", "TOOL_DRILL_LEVEL_10" },
                LocId = "TOOL_DRILL",
                HelpString = "LMB - mine, RMB - drop",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle,
                UpgradeName = "Drill",
                ToolbarIcons = new Godot.Texture2D[] { Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_2.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_3.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_4.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_5.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_6.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_7.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_8.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_9.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_drill_level_10.png", null, Godot.ResourceLoader.CacheMode.Reuse)
                }
            });
            // Position-targeted building tool; the hint's Shift+LMB line drawing matches the
            // LineDrawWithHammer tutorial subgoal further down.
            ToolTypes.Add("Hammer", new()
            {
                Name = "Hammer",
                LocId = "TOOL_HAMMER",
                HelpString = "LMB - build, Shift+LMB - draw line",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_hammer.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted tool for removing built pixels.
            ToolTypes.Add("Crowbar", new()
            {
                Name = "Crowbar",
                LocId = "TOOL_CROWBAR",
                HelpString = "LMB - remove built pixel",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_crowbar.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted tool; the Blender achievement above is a separate table entry.
            ToolTypes.Add("Blender Gun", new()
            {
                Name = "Blender Gun",
                LocId = "TOOL_BLENDER_GUN",
                HelpString = "LMB - mix loose pixels",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_blender_gun.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted tool that selects pixels.
            ToolTypes.Add("Wrench", new()
            {
                Name = "Wrench",
                LocId = "TOOL_WRENCH",
                HelpString = "LMB - select pixels",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_wrench.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted tool for planting seeds.
            ToolTypes.Add("Farmer's Glove", new()
            {
                Name = "Farmer's Glove",
                LocId = "TOOL_FARMERS_GLOVE",
                HelpString = "LMB - plant seeds",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_farmers_glove.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted tool; its achievement medal is registered separately under
            // ELECTROLYZER.
            ToolTypes.Add("Electrolyzer", new()
            {
                Name = "Electrolyzer",
                LocId = "TOOL_ELECTROLYZER",
                HelpString = "LMB - project electricity",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_electrolyzer.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Angle-targeted, unlike most tools in this stretch, which use Position.
            ToolTypes.Add("Firestarter", new()
            {
                Name = "Firestarter",
                LocId = "TOOL_FIRESTARTER",
                HelpString = "LMB - light fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_firestarter.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Its icon sits at the root of Art with an icon_ prefix rather than tool_icon_, as do
            // the tools that follow through Teleporter; the path must match that folder layout.
            ToolTypes.Add("Gravity Glove", new()
            {
                Name = "Gravity Glove",
                LocId = "TOOL_GRAVITY_GLOVE",
                HelpString = "LMB - pick up, RMB - drop",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_gravity_glove.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted tool acting on all connected pixels.
            ToolTypes.Add("Morph Hammer", new()
            {
                Name = "Morph Hammer",
                LocId = "TOOL_MORPH_HAMMER",
                HelpString = "LMB - change all connected pixels",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_morph_hammer.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted; the hint lists three inputs, plain click, Ctrl-click and Shift.
            ToolTypes.Add("Teledrill", new()
            {
                Name = "Teledrill",
                LocId = "TOOL_TELEDRILL",
                HelpString = "LMB - drill, Ctrl+LMB - drill connected pixels, Shift - toggle pickup",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_teledrill.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted tool using the root-level icon_ naming.
            ToolTypes.Add("Mega Crowbar", new()
            {
                Name = "Mega Crowbar",
                LocId = "TOOL_MEGA_CROWBAR",
                HelpString = "LMB - break down walls and obstacles at a distance",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_mega_crowbar.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Position-targeted; distinct from the TeleportationBelt entry further down.
            ToolTypes.Add("Teleporter", new()
            {
                Name = "Teleporter",
                LocId = "TOOL_TELEPORTER",
                HelpString = "LMB - teleport to targeted position",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_teleporter.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Angle-targeted; several weapon entries below share the "LMB - fire" hint text.
            ToolTypes.Add("Laser", new()
            {
                Name = "Laser",
                LocId = "TOOL_LASER",
                HelpString = "LMB - fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_laser.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Shares the "LMB - fire" hint but, unlike the other fire tools, uses Position
            // targeting.
            ToolTypes.Add("Remote Control", new()
            {
                Name = "Remote Control",
                LocId = "TOOL_REMOTE_CONTROL",
                HelpString = "LMB - fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_remote_control.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Angle-targeted, "LMB - fire" hint.
            ToolTypes.Add("Freeze Ray", new()
            {
                Name = "Freeze Ray",
                LocId = "TOOL_FREEZE_RAY",
                HelpString = "LMB - fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_freeze_ray.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted; a separate Rocket entry registered near the end of the table also
            // uses Angle targeting.
            ToolTypes.Add("Rocket Launcher", new()
            {
                Name = "Rocket Launcher",
                LocId = "TOOL_ROCKET_LAUNCHER",
                HelpString = "LMB - fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_rocket_launcher.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted; a separate Nuke entry is registered near the end of the table.
            ToolTypes.Add("Nuke Launcher", new()
            {
                Name = "Nuke Launcher",
                LocId = "TOOL_NUKE_LAUNCHER",
                HelpString = "LMB - fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_nuke_launcher.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted sensor tool.
            ToolTypes.Add("Artifact Detector", new()
            {
                Name = "Artifact Detector",
                LocId = "TOOL_ARTIFACT_DETECTOR",
                HelpString = "LMB - sensor pulse",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_artifact_detector.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted stamping tool.
            ToolTypes.Add("Stamp", new()
            {
                Name = "Stamp",
                LocId = "TOOL_STAMP",
                HelpString = "LMB - stamp",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_stamp.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted; the hint gives both mouse buttons a role.
            ToolTypes.Add("Blueprint", new()
            {
                Name = "Blueprint",
                LocId = "TOOL_BLUEPRINT",
                HelpString = "LMB - select/place blueprint, RMB - clear",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_blueprint.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted chisel.
            ToolTypes.Add("Chisel", new()
            {
                Name = "Chisel",
                LocId = "TOOL_CHISEL",
                HelpString = "LMB - chisel",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_chisel.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted, "LMB - fire" hint.
            ToolTypes.Add("Particle Accelerator", new()
            {
                Name = "Particle Accelerator",
                LocId = "TOOL_PARTICLE_ACCELERATOR",
                HelpString = "LMB - fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/tool_icon_particle_accelerator.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Angle-targeted, root-level icon_ file.
            ToolTypes.Add("Antimatter Beam", new()
            {
                Name = "Antimatter Beam",
                LocId = "TOOL_ANTIMATTER_BEAM",
                HelpString = "LMB - fire",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_antimatter_beam.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // The key is written without a space, "TeleportationBelt", so any GetIDFromName call
            // must use that exact spelling.
            ToolTypes.Add("TeleportationBelt", new()
            {
                Name = "TeleportationBelt",
                LocId = "TOOL_TELEPORTATION_BELT",
                HelpString = "LMB - teleport",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_teleportation_belt.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            // Angle-targeted tool with a root-level icon.
            ToolTypes.Add("Burrower Key", new()
            {
                Name = "Burrower Key",
                LocId = "TOOL_BURROWER_KEY",
                HelpString = "LMB - use burrower",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_burrower_key.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Position-targeted throwable with a root-level icon.
            ToolTypes.Add("Water Balloon", new()
            {
                Name = "Water Balloon",
                LocId = "TOOL_WATER_BALLOON",
                HelpString = "LMB - throw",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_water_balloon.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Position
            });
            
            // Placeable creature tools omit TargetingType, so they keep that property's default.
            // The key "Chicken" also exists in ActorTypes, but that is a separate table, so the
            // two entries never collide.
            ToolTypes.Add("Chicken", new()
            {
                Name = "Chicken",
                LocId = "TOOL_CHICKEN",
                HelpString = "LMB - place chicken",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_chicken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });
            // Placeable cow, no TargetingType set.
            ToolTypes.Add("Cow", new()
            {
                Name = "Cow",
                LocId = "TOOL_COW",
                HelpString = "LMB - place cow",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_cow.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });
            // First of six slime placement tools, one per colour; there is no tool for the big
            // green slime.
            ToolTypes.Add("Red Slime", new()
            {
                Name = "Red Slime",
                LocId = "TOOL_SLIME_RED",
                HelpString = "LMB - place red slime",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_slime_red.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });
            // Orange slime placement tool.
            ToolTypes.Add("Orange Slime", new()
            {
                Name = "Orange Slime",
                LocId = "TOOL_SLIME_ORANGE",
                HelpString = "LMB - place orange slime",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_slime_orange.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });
            // Yellow slime placement tool.
            ToolTypes.Add("Yellow Slime", new()
            {
                Name = "Yellow Slime",
                LocId = "TOOL_SLIME_YELLOW",
                HelpString = "LMB - place yellow slime",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_slime_yellow.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });
            // Green slime placement tool.
            ToolTypes.Add("Green Slime", new()
            {
                Name = "Green Slime",
                LocId = "TOOL_SLIME_GREEN",
                HelpString = "LMB - place green slime",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_slime_green.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });
            // Blue slime placement tool.
            ToolTypes.Add("Blue Slime", new()
            {
                Name = "Blue Slime",
                LocId = "TOOL_SLIME_BLUE",
                HelpString = "LMB - place blue slime",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_slime_blue.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });
            // Purple slime placement tool, last of the creature group.
            ToolTypes.Add("Purple Slime", new()
            {
                Name = "Purple Slime",
                LocId = "TOOL_SLIME_PURPLE",
                HelpString = "LMB - place purple slime",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_animal_slime_purple.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar
            });

            //Artifacts
            ToolTypes.Add("Sun/Moon Disc", new()
            {
                Name = "Sun/Moon Disc",
                LocId = "TOOL_SUN_MOON_DISC",
                HelpString = "LMB - activate",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_sundial.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.AlwaysTrue,
                Use = UseableItemDelegates.ToggleDayNight
            });
            // A body-slot ring with no CanUse or Use delegate; its id is captured on the next line
            // so other code can test for it without a name lookup.
            ToolTypes.Add("Light Ring", new()
            {
                Name = "Light Ring",
                LocId = "TOOL_LIGHT_RING",
                HelpString = "LMB - activate",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_light_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Body
            });
            // Read immediately after the Add so the name already resolves. The string must equal
            // the key exactly, including case and spaces; calling this before the Add, or with
            // different spelling, would not find the Light Ring.
            LIGHT_RING_EQUIPMENT_ID = ToolTypes.GetIDFromName("Light Ring");
            // The only feet item other than the Hoverboard; key written without spaces.
            ToolTypes.Add("WalkThroughWallsBoots", new()
            {
                Name = "WalkThroughWallsBoots",
                LocId = "TOOL_WALK_THROUGH_WALLS_BOOTS",
                HelpString = "LMB - walk through walls",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_boots_basewalker.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Feet
            });
            // Captured right after its Add, with the same no-spaces key.
            WALK_THROUGH_WALLS_BOOTS_EQUIPMENT_ID = ToolTypes.GetIDFromName("WalkThroughWallsBoots");
            // Like the Sun/Moon Disc, a toolbar artifact that is always usable and whose Use
            // delegate plays the next music track. It has no id constant; the Musicbox artifact
            // below looks its id up directly.
            ToolTypes.Add("Musicbox", new()
            {
                Name = "Musicbox",
                LocId = "TOOL_MUSICBOX",
                HelpString = "LMB - activate",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_musicbox.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.AlwaysTrue,
                Use = UseableItemDelegates.PlayNextMusicTrack
            });
            // Body-slot ring with no delegates.
            ToolTypes.Add("Peace Ring", new()
            {
                Name = "Peace Ring",
                LocId = "TOOL_PEACE_RING",
                HelpString = "LMB - activate",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_peace_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Body
            });
            // Captured right after its Add; the Peace Ring artifact below also looks up this tool
            // id by name.
            PEACE_RING_EQUIPMENT_ID = ToolTypes.GetIDFromName("Peace Ring");
            // Body-slot ring with no delegates.
            ToolTypes.Add("Growth Ring", new()
            {
                Name = "Growth Ring",
                LocId = "TOOL_GROWTH_RING",
                HelpString = "LMB - activate",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_growth_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Body
            });
            // Captured right after its Add.
            GROWTH_RING_EQUIPMENT_ID = ToolTypes.GetIDFromName("Growth Ring");
            // Body-slot ring with no delegates.
            ToolTypes.Add("Monster Ring", new()
            {
                Name = "Monster Ring",
                LocId = "TOOL_MONSTER_RING",
                HelpString = "LMB - activate",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_monster_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Body
            });
            // Captured right after its Add.
            MONSTER_RING_EQUIPMENT_ID = ToolTypes.GetIDFromName("Monster Ring");
            // Rings from here on carry an empty HelpString instead of the "LMB - activate" text of
            // the rings above.
            ToolTypes.Add("Cold Ring", new()
            {
                Name = "Cold Ring",
                LocId = "TOOL_COLD_RING",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_cold_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Body
            });
            // Captured right after its Add.
            COLD_RING_EQUIPMENT_ID = ToolTypes.GetIDFromName("Cold Ring");
            // The key is "Anti-Slow Ring" with a hyphen while the LocId is TOOL_ANTISLOW_RING
            // without one; the id lookup on the next line must use the hyphenated key.
            ToolTypes.Add("Anti-Slow Ring", new()
            {
                Name = "Anti-Slow Ring",
                LocId = "TOOL_ANTISLOW_RING",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_antislow_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Body
            });
            // Captured right after its Add, using the hyphenated key.
            ANTISLOW_RING_EQUIPMENT_ID = ToolTypes.GetIDFromName("Anti-Slow Ring");
            // Body-slot ring, empty hint.
            ToolTypes.Add("Heat Ring", new()
            {
                Name = "Heat Ring",
                LocId = "TOOL_HEAT_RING",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_heat_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Body
            });
            // Captured right after its Add; this is the last ring id set here.
            HEAT_RING_EQUIPMENT_ID = ToolTypes.GetIDFromName("Heat Ring");
            // Feet-slot item with an empty hint; no id constant is captured for it.
            ToolTypes.Add("Hoverboard", new()
            {
                Name = "Hoverboard",
                LocId = "TOOL_HOVERBOARD",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_hoverboard.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Feet
            });


            //Hats
            ToolTypes.Add("Cowboy Hat", new()
            {
                Name = "Cowboy Hat",
                LocId = "TOOL_COWBOY_HAT",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_cowboy.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearCowboyHat
            });
            // Hats go in the head slot and set a Use delegate but no CanUse. Their keys match the
            // keys of the HatTypes table built further down.
            ToolTypes.Add("Crown", new()
            {
                Name = "Crown",
                LocId = "TOOL_CROWN",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_crown.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearCrown
            });
            // Head-slot hat; key "Jester Cap" matches its HatTypes key, while the icon file is
            // icon_hat_jester.png.
            ToolTypes.Add("Jester Cap", new()
            {
                Name = "Jester Cap",
                LocId = "TOOL_JESTER_CAP",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_jester.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearJesterCap
            });
            // Head-slot hat with its own wear delegate.
            ToolTypes.Add("Miner Hat", new()
            {
                Name = "Miner Hat",
                LocId = "TOOL_MINER_HAT",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_miner.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearMinerHat
            });
            // Head-slot hat with its own wear delegate.
            ToolTypes.Add("Santa Hat", new()
            {
                Name = "Santa Hat",
                LocId = "TOOL_SANTA_HAT",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_santa.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearSantaHat
            });
            // Registered as a head-slot hat even though it is sunglasses; its HatTypes entry has
            // different sprite offsets from the rest.
            ToolTypes.Add("Sunglasses", new()
            {
                Name = "Sunglasses",
                LocId = "TOOL_SUNGLASSES",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_sunglasses.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearSunglasses
            });
            // Key "Top Hat" with a space; the icon file is icon_hat_tophat.png without one.
            ToolTypes.Add("Top Hat", new()
            {
                Name = "Top Hat",
                LocId = "TOOL_TOP_HAT",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_tophat.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearTopHat
            });
            // Last hat; the head-slot group holds eight entries.
            ToolTypes.Add("Wizard Hat", new()
            {
                Name = "Wizard Hat",
                LocId = "TOOL_WIZARD_HAT",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Hats/icon_hat_wizard.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Gear_Head,
                Use = UseableItemDelegates.WearWizardHat
            });

            //Foods
            ToolTypes.Add("Trail Mix", new()
            {
                Name = "Trail Mix",
                LocId = "RECIPE_TOOLTIP_TRAIL_MIX",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_trailmix.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeTrailMix,
                CanThrowAway = true
            });
            // Foods take their LocId from RECIPE_TOOLTIP_ keys, not TOOL_ keys. Most pair
            // CanConsumeFood with a dish-specific Use delegate and set CanThrowAway.
            ToolTypes.Add("Berries", new()
            {
                Name = "Berries",
                LocId = "RECIPE_TOOLTIP_BERRIES",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_berries.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeBerries,
                CanThrowAway = true
            });
            // Standard food entry: CanConsumeFood gate, own consume delegate, throwable.
            ToolTypes.Add("Nuts", new()
            {
                Name = "Nuts",
                LocId = "RECIPE_TOOLTIP_NUTS",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_nuts.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeNuts,
                CanThrowAway = true
            });
            // Standard food entry with its own consume delegate.
            ToolTypes.Add("Slime Shake", new()
            {
                Name = "Slime Shake",
                LocId = "RECIPE_TOOLTIP_SLIME_SHAKE",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_slimeshake.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeSlimeShake,
                CanThrowAway = true
            });
            // One of two foods gated by AlwaysTrue instead of CanConsumeFood, so the
            // CanConsumeFood test does not apply to it.
            ToolTypes.Add("Beer", new()
            {
                Name = "Beer",
                LocId = "RECIPE_TOOLTIP_BEER",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_beer.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.AlwaysTrue,
                Use = UseableItemDelegates.ConsumeBeer,
                CanThrowAway = true
            });
            // The other AlwaysTrue food, alongside Beer.
            ToolTypes.Add("Wine", new()
            {
                Name = "Wine",
                LocId = "RECIPE_TOOLTIP_WINE",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_wine.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.AlwaysTrue,
                Use = UseableItemDelegates.ConsumeWine,
                CanThrowAway = true
            });
            // The only entry gated by CanConsumeFood_FireguyOnly; every other food uses
            // CanConsumeFood or AlwaysTrue.
            ToolTypes.Add("Bowl of Coal", new()
            {
                Name = "Bowl of Coal",
                LocId = "RECIPE_TOOLTIP_BOWL_OF_COAL",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_coal.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood_FireguyOnly,
                Use = UseableItemDelegates.ConsumeBowlOfCoal,
                CanThrowAway = true
            });
            // Standard food; its id is captured into HAMBURGER_EQUIPMENT_ID after the table is
            // complete.
            ToolTypes.Add("Hamburger", new()
            {
                Name = "Hamburger",
                LocId = "RECIPE_TOOLTIP_HAMBURGER",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_hamburger.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeHamburger,
                CanThrowAway = true
            });
            // Standard food, distinct from Hamburger in key, icon and delegate.
            ToolTypes.Add("Hamburger Steak", new()
            {
                Name = "Hamburger Steak",
                LocId = "RECIPE_TOOLTIP_HAMBURGER_STEAK",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_hamburger_steak.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeHamburgerSteak,
                CanThrowAway = true
            });
            // Standard food with its own consume delegate.
            ToolTypes.Add("Chicken Steak", new()
            {
                Name = "Chicken Steak",
                LocId = "RECIPE_TOOLTIP_CHICKEN_STEAK",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_chicken_steak.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeChickenSteak,
                CanThrowAway = true
            });
            // Standard food with its own consume delegate.
            ToolTypes.Add("Scrambled Eggs", new()
            {
                Name = "Scrambled Eggs",
                LocId = "RECIPE_TOOLTIP_SCRAMBLED_EGGS",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_scrambled_eggs.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeScrambledEggs,
                CanThrowAway = true
            });
            // Standard food; its id is captured into SLIME_CAKE_EQUIPMENT_ID below.
            ToolTypes.Add("Slime Cake", new()
            {
                Name = "Slime Cake",
                LocId = "RECIPE_TOOLTIP_SLIME_CAKE",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_slime_cake.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeSlimeCake,
                CanThrowAway = true
            });
            // Standard food; its id is captured into ICE_CREAM_EQUIPMENT_ID below.
            ToolTypes.Add("Ice Cream", new()
            {
                Name = "Ice Cream",
                LocId = "RECIPE_TOOLTIP_ICE_CREAM",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_ice_cream.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeIceCream,
                CanThrowAway = true
            });
            // Standard food with its own consume delegate.
            ToolTypes.Add("Biscuit", new()
            {
                Name = "Biscuit",
                LocId = "RECIPE_TOOLTIP_BISCUIT",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_biscuit.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeBiscuit,
                CanThrowAway = true
            });
            // Standard food; its id is captured into CAKE_EQUIPMENT_ID below.
            ToolTypes.Add("Cake", new()
            {
                Name = "Cake",
                LocId = "RECIPE_TOOLTIP_CAKE",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_cake.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeCake,
                CanThrowAway = true
            });
            // Its icon file is food_icon_cake_nut.png, with the words reversed from the key; id
            // captured into NUT_CAKE_EQUIPMENT_ID below.
            ToolTypes.Add("Nut Cake", new()
            {
                Name = "Nut Cake",
                LocId = "RECIPE_TOOLTIP_NUT_CAKE",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_cake_nut.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeNutCake,
                CanThrowAway = true
            });
            // Standard food; its id is captured into PANCAKES_EQUIPMENT_ID below.
            ToolTypes.Add("Pancakes", new()
            {
                Name = "Pancakes",
                LocId = "RECIPE_TOOLTIP_PANCAKES",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_pancakes.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumePancakes,
                CanThrowAway = true
            });
            // Standard food; its id is captured into FRIED_CHICKEN_EQUIPMENT_ID below.
            ToolTypes.Add("Fried Chicken", new()
            {
                Name = "Fried Chicken",
                LocId = "RECIPE_TOOLTIP_FRIED_CHICKEN",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_fried_chicken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeFriedChicken,
                CanThrowAway = true
            });
            // Standard food with its own consume delegate.
            ToolTypes.Add("Chicken Sandwich", new()
            {
                Name = "Chicken Sandwich",
                LocId = "RECIPE_TOOLTIP_CHICKEN_SANDWICH",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_chicken_sandwich.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeChickenSandwich,
                CanThrowAway = true
            });
            // Standard food with its own consume delegate.
            ToolTypes.Add("Cheese", new()
            {
                Name = "Cheese",
                LocId = "RECIPE_TOOLTIP_CHEESE",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_cheese.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeCheese,
                CanThrowAway = true
            });
            // Standard food with its own consume delegate.
            ToolTypes.Add("Cheeseburger", new()
            {
                Name = "Cheeseburger",
                LocId = "RECIPE_TOOLTIP_CHEESEBURGER",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_cheeseburger.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeCheeseburger,
                CanThrowAway = true
            });
            // The key is "Grilled Cheese Sandwich", but the LocId, icon file and delegate all use
            // the shorter cheese sandwich wording, so lookups must use the full key.
            ToolTypes.Add("Grilled Cheese Sandwich", new()
            {
                Name = "Grilled Cheese Sandwich",
                LocId = "RECIPE_TOOLTIP_CHEESE_SANDWICH",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Food/food_icon_cheesesandwich.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanConsumeFood,
                Use = UseableItemDelegates.ConsumeCheeseSandwich,
                CanThrowAway = true
            });
            
            // Consumable but not a food: gated by CanUseSnowSeed instead of CanConsumeFood, and
            // its LocId uses a TOOL_ key.
            ToolTypes.Add("Cloud Seed (Snow)", new()
            {
                Name = "Cloud Seed (Snow)",
                LocId = "TOOL_SNOW_SEED",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/item_snow_seed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanUseSnowSeed,
                Use = UseableItemDelegates.ConsumeSnowSeed,
                CanThrowAway = true
            });
            // Paired with the snow seed, gated by CanUseRainSeed.
            ToolTypes.Add("Cloud Seed (Rain)", new()
            {
                Name = "Cloud Seed (Rain)",
                LocId = "TOOL_RAIN_SEED",
                HelpString = "LMB - consume",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/item_rain_seed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                CanUse = UseableItemDelegates.CanUseRainSeed,
                Use = UseableItemDelegates.ConsumeRainSeed,
                CanThrowAway = true
            });
            // Angle-targeted entry with an empty hint and no delegates.
            ToolTypes.Add("Rocket", new()
            {
                Name = "Rocket",
                LocId = "TOOL_ROCKET",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_rocket.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            // Last tool added; angle-targeted with an empty hint.
            ToolTypes.Add("Nuke", new()
            {
                Name = "Nuke",
                LocId = "TOOL_NUKE",
                HelpString = "",
                ToolbarIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_nuke.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SlotType = EquipmentSlotType.Toolbar,
                TargetingType = ToolTargetingType.Angle
            });
            
            // These seven food ids are read together once every tool has been added, which is the
            // latest point they can be read; reading them before the corresponding Add calls would
            // not find the names.
            CAKE_EQUIPMENT_ID = ToolTypes.GetIDFromName("Cake");
            // Nut Cake id, read after its Add.
            NUT_CAKE_EQUIPMENT_ID = ToolTypes.GetIDFromName("Nut Cake");
            // Slime Cake id, read after its Add.
            SLIME_CAKE_EQUIPMENT_ID = ToolTypes.GetIDFromName("Slime Cake");
            // Hamburger id, distinct from Hamburger Steak.
            HAMBURGER_EQUIPMENT_ID = ToolTypes.GetIDFromName("Hamburger");
            // Fried Chicken id, read after its Add.
            FRIED_CHICKEN_EQUIPMENT_ID = ToolTypes.GetIDFromName("Fried Chicken");
            // Ice Cream id, read after its Add.
            ICE_CREAM_EQUIPMENT_ID = ToolTypes.GetIDFromName("Ice Cream");
            // Pancakes id; the last equipment id assigned in Init.
            PANCAKES_EQUIPMENT_ID = ToolTypes.GetIDFromName("Pancakes");

            // A fresh table so Count starts at zero. Each entry's ArtifactTypeId is read from
            // Count while the argument is built, before Add runs, so ids are simply insertion
            // positions: 0, 1, 2 and so on. Moving or inserting an entry shifts the id of every
            // entry after it.
            ArtifactTypes = new();
            // First entry: Count is 0 when its initializer runs, so ArtifactTypeId = 0. ToolTypeId
            // is the literal 0.
            ArtifactTypes.Add("Balloon Head", new(){ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Balloon Head",
                LocId = "ARTIFACT_BALLOON_HEAD",
                ClueLocId = "ARTIFACT_BALLOON_HEAD_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_balloon_head.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // Count is 1 after Balloon Head, so ArtifactTypeId = 1.
            ArtifactTypes.Add("Bubble Helmet", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Bubble Helmet",
                LocId = "ARTIFACT_BUBBLE_HELMET",
                ClueLocId = "ARTIFACT_BUBBLE_HELMET_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_bubble_helmet.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 2. A "Cold Ring" tool exists in ToolTypes, but this entry sets
            // ToolTypeId to the literal 0 rather than looking that id up; only three entries here
            // look up a tool id.
            ArtifactTypes.Add("Cold Ring", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Cold Ring",
                LocId = "ARTIFACT_COLD_RING",
                ClueLocId = "ARTIFACT_COLD_RING_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_cold_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 3; a separate "Crown" hat lives in ToolTypes.
            ArtifactTypes.Add("Crown", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Crown",
                LocId = "ARTIFACT_CROWN",
                ClueLocId = "ARTIFACT_CROWN_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_crown.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 4. One of the three entries that look up a tool id, using the tool
            // key "Sun/Moon Disc", which differs from this artifact's own key. Both entries load
            // artifact_sundial.png, so they share one cached texture.
            ArtifactTypes.Add("Day-Night Disc", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = ToolTypes.GetIDFromName("Sun/Moon Disc"),
                Name = "Day-Night Disc",
                LocId = "ARTIFACT_DAY_NIGHT_DISC",
                ClueLocId = "ARTIFACT_DAY_NIGHT_DISC_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_sundial.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 5, ToolTypeId 0.
            ArtifactTypes.Add("Fire Boots", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Fire Boots",
                LocId = "ARTIFACT_FIRE_BOOTS",
                ClueLocId = "ARTIFACT_FIRE_BOOTS_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_fire_boots.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 6, ToolTypeId 0.
            ArtifactTypes.Add("Growth Ring", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Growth Ring",
                LocId = "ARTIFACT_GROWTH_RING",
                ClueLocId = "ARTIFACT_GROWTH_RING_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_growth_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 7, ToolTypeId 0.
            ArtifactTypes.Add("Happy Cloud", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Happy Cloud",
                LocId = "ARTIFACT_HAPPY_CLOUD",
                ClueLocId = "ARTIFACT_HAPPY_CLOUD_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_happy_cloud.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 8, ToolTypeId 0.
            ArtifactTypes.Add("Heat Ring", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Heat Ring",
                LocId = "ARTIFACT_HEAT_RING",
                ClueLocId = "ARTIFACT_HEAT_RING_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_heat_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 9, ToolTypeId 0.
            ArtifactTypes.Add("Home Star", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Home Star",
                LocId = "ARTIFACT_HOME_STAR",
                ClueLocId = "ARTIFACT_HOME_STAR_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_home_star.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 10, ToolTypeId 0; shares artifact_hoverboard.png with the
            // Hoverboard tool.
            ArtifactTypes.Add("Hoverboard", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Hoverboard",
                LocId = "ARTIFACT_HOVERBOARD",
                ClueLocId = "ARTIFACT_HOVERBOARD_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_hoverboard.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 11, ToolTypeId 0.
            ArtifactTypes.Add("Ice Boots", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Ice Boots",
                LocId = "ARTIFACT_ICE_BOOTS",
                ClueLocId = "ARTIFACT_ICE_BOOTS_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_ice_boots.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 12, and ToolTypeId comes from the Musicbox tool, which must already
            // be in ToolTypes when this line runs.
            ArtifactTypes.Add("Musicbox", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = ToolTypes.GetIDFromName("Musicbox"),
                Name = "Musicbox",
                LocId = "ARTIFACT_MUSICBOX",
                ClueLocId = "ARTIFACT_MUSICBOX_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_musicbox.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 13; ToolTypeId is looked up from the Peace Ring tool, the same
            // value held in PEACE_RING_EQUIPMENT_ID.
            ArtifactTypes.Add("Peace Ring", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = ToolTypes.GetIDFromName("Peace Ring"),
                Name = "Peace Ring",
                LocId = "ARTIFACT_PEACE_RING",
                ClueLocId = "ARTIFACT_PEACE_RING_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_peace_ring.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 14, ToolTypeId 0.
            ArtifactTypes.Add("Spike Shoes", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Spike Shoes",
                LocId = "ARTIFACT_SPIKE_SHOES",
                ClueLocId = "ARTIFACT_SPIKE_SHOES_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_spike_shoes.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 15, ToolTypeId 0.
            ArtifactTypes.Add("Umbrella", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Umbrella",
                LocId = "ARTIFACT_UMBRELLA",
                ClueLocId = "ARTIFACT_UMBRELLA_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_umbrella.png", null, Godot.ResourceLoader.CacheMode.Reuse)});
            // ArtifactTypeId = 16, the last of seventeen artifacts, so valid ids here run from 0
            // to 16.
            ArtifactTypes.Add("Warding Helmet", new() { ArtifactTypeId = ArtifactTypes.Count, ToolTypeId = 0,
                Name = "Warding Helmet",
                LocId = "ARTIFACT_WARDING_HELMET",
                ClueLocId = "ARTIFACT_WARDING_HELMET_CLUE",
                Texture2D = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Artifacts/artifact_warding_helmet.png", null, Godot.ResourceLoader.CacheMode.Reuse)});

            //Character Types
            CharacterTypeSettings = new();
            // Keys come from CharacterTypeIndex member names via ToString, so "Human" here; a
            // lookup must use the same text form of the enum value. Human takes every damage kind,
            // shows a skeleton on death and drops BLOOD. Its spaceship art is numbered 1, and the
            // nine entries use spaceship files 1 to 9 in this order. SpaceshipRepairIcon is loaded
            // with the default type hint and cache mode.
            CharacterTypeSettings.Add(CharacterTypeIndex.Human.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = true,
                TakesHeatDamage = true,
                TakesHeatContactDamage = true,
                TakesColdDamage = true,
                TakesAcidDamage = true,
                TakesToxicDamage = true,
                ShowSkeletonOnDeath = true,
                SinksToBottomOfLiquid = false,
                IsSlippery = false,
                HeatDamageModifier = 1,
                DeathDropMaterialTypeId = Materials.BLOOD,
                DisappearOnDeath = false,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_1_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_1_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/HumanMale/pilot_human_male.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/Silkscreen-Regular.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0,0)
            });
            // Immune to acid and toxic damage, the only slippery species, drops SLIME_GREEN and
            // disappears on death. Its portrait font is shared with Mushroom.
            CharacterTypeSettings.Add(CharacterTypeIndex.Slug.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = true,
                TakesHeatDamage = true,
                TakesHeatContactDamage = true,
                TakesColdDamage = true,
                TakesAcidDamage = false,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = false,
                IsSlippery = true,
                HeatDamageModifier = 1,
                DeathDropMaterialTypeId = Materials.SLIME_GREEN,
                DisappearOnDeath = true,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_2_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_2_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Slug/pilot_slug.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-slug.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, 0)
            });
            // No breathing, no cold or toxic damage and no ambient heat damage, yet
            // TakesHeatContactDamage stays true. The only species that sinks in liquid; it drops
            // STEEL and its body remains.
            CharacterTypeSettings.Add(CharacterTypeIndex.Robot.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = false,
                TakesHeatDamage = false,
                TakesHeatContactDamage = true,
                TakesColdDamage = false,
                TakesAcidDamage = true,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = true,
                IsSlippery = false,
                HeatDamageModifier = 1,
                DeathDropMaterialTypeId = Materials.STEEL,
                DisappearOnDeath = false,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_3_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_3_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Robot/pilot_robot.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-robot.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, 0)
            });
            // Needs to breathe but takes neither kind of heat damage and drops OXYGEN_GAS. Its
            // HatOffset of (0, -7) is the only nonzero one; in Godot 2D negative y points up, so
            // hats sit seven units higher on this species.
            CharacterTypeSettings.Add(CharacterTypeIndex.Fire.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = true,
                TakesHeatDamage = false,
                TakesHeatContactDamage = false,
                TakesColdDamage = true,
                TakesAcidDamage = false,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = false,
                IsSlippery = false,
                HeatDamageModifier = 1,
                DeathDropMaterialTypeId = Materials.OXYGEN_GAS,
                DisappearOnDeath = true,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_4_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_4_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Energy/pilot_energy.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-fire.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, -7)
            });
            // Like Human except for toxic immunity, no skeleton, a DEATH_MOSS_SPORE drop and
            // disappearing on death; uses the slug portrait font.
            CharacterTypeSettings.Add(CharacterTypeIndex.Mushroom.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = true,
                TakesHeatDamage = true,
                TakesHeatContactDamage = true,
                TakesColdDamage = true,
                TakesAcidDamage = true,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = false,
                IsSlippery = false,
                HeatDamageModifier = 1,
                DeathDropMaterialTypeId = Materials.DEATH_MOSS_SPORE,
                DisappearOnDeath = true,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_5_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_5_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Mushroom/pilot_mushroom.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-slug.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, 0)
            });
            // HeatDamageModifier 3, against 1 for the species above. No breathing, no cold damage,
            // drops SNOW on death.
            CharacterTypeSettings.Add(CharacterTypeIndex.Snowman.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = false,
                TakesHeatDamage = true,
                TakesHeatContactDamage = true,
                TakesColdDamage = false,
                TakesAcidDamage = false,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = false,
                IsSlippery = false,
                HeatDamageModifier = 3,
                DeathDropMaterialTypeId = Materials.SNOW,
                DisappearOnDeath = true,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_6_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_6_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Snowman/pilot_snowman.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-snowman.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, 0)
            });
            // Same damage flags and heat modifier as Snowman but drops BLOOD; its portrait comes
            // from the Corgi folder and it uses the snowman portrait font.
            CharacterTypeSettings.Add(CharacterTypeIndex.Dog.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = false,
                TakesHeatDamage = true,
                TakesHeatContactDamage = true,
                TakesColdDamage = false,
                TakesAcidDamage = false,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = false,
                IsSlippery = false,
                HeatDamageModifier = 3,
                DeathDropMaterialTypeId = Materials.BLOOD,
                DisappearOnDeath = true,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_7_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_7_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Corgi/pilot_corgi.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-snowman.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, 0)
            });
            // Flags identical to Dog; differs only in spaceship art and portrait.
            CharacterTypeSettings.Add(CharacterTypeIndex.Bee.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = false,
                TakesHeatDamage = true,
                TakesHeatContactDamage = true,
                TakesColdDamage = false,
                TakesAcidDamage = false,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = false,
                IsSlippery = false,
                HeatDamageModifier = 3,
                DeathDropMaterialTypeId = Materials.BLOOD,
                DisappearOnDeath = true,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_8_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_8_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Bee/pilot_bee.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-snowman.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, 0)
            });
            // Flags identical to Dog and Bee; its portrait is pilot_lich.tres from the Lich
            // folder, and it also uses the snowman font.
            CharacterTypeSettings.Add(CharacterTypeIndex.Reaper.ToString(), new CharacterTypeSettings
            {
                NeedsToBreathe = false,
                TakesHeatDamage = true,
                TakesHeatContactDamage = true,
                TakesColdDamage = false,
                TakesAcidDamage = false,
                TakesToxicDamage = false,
                ShowSkeletonOnDeath = false,
                SinksToBottomOfLiquid = false,
                IsSlippery = false,
                HeatDamageModifier = 3,
                DeathDropMaterialTypeId = Materials.BLOOD,
                DisappearOnDeath = true,
                SpaceshipInWorld = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_9_world.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                SpaceshipRepairIcon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_9_repair_icon.png"),
                Portrait = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/QuestNPCs/Lich/pilot_lich.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                PortraitFont = Godot.ResourceLoader.Load<Godot.FontFile>("res://UI/atomcraft-snowman.ttf", null, Godot.ResourceLoader.CacheMode.Reuse),
                HatOffset = new Godot.Vector2(0, 0)
            });
            

            // Hat sprite table; its keys are the same strings as the hat entries in ToolTypes.
            // Every SpriteOffsets array holds nine Vector2 values, the same count as
            // CharacterTypeSettings has entries.
            HatTypes = new();
            // Six offsets at (0, -68) and three at (0, -76): with y pointing down in Godot 2D, the
            // last three positions draw the hat 8 units higher than the first six.
            HatTypes.Add("Cowboy Hat", new() { Name = "Cowboy Hat", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_Cowboy.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -76), new(0, -76), new(0, -76), } });
            // Same offset layout as the cowboy hat: -68 six times, then -76 three times.
            HatTypes.Add("Crown", new() { Name = "Crown", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_Crown.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -76), new(0, -76), new(0, -76), } });
            // Same -68/-76 layout; its sprite file is Hat_Jester.tres while the key says Jester
            // Cap.
            HatTypes.Add("Jester Cap", new() { Name = "Jester Cap", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_Jester.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -76), new(0, -76), new(0, -76), } });
            // Same -68/-76 layout.
            HatTypes.Add("Miner Hat", new() { Name = "Miner Hat", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_Miner.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -76), new(0, -76), new(0, -76), } });
            // Same -68/-76 layout.
            HatTypes.Add("Santa Hat", new() { Name = "Santa Hat", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_Santa.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -76), new(0, -76), new(0, -76), } });
            // The only hat with different offsets: (0, -37) for most of the first six, (0, -27) at
            // index 3, which sits 10 units lower than its neighbours, then (0, -45) for the last
            // three.
            HatTypes.Add("Sunglasses", new() { Name = "Sunglasses", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_Sunglasses.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -37), new(0, -37), new(0, -37), new(0, -27), new(0, -37), new(0, -37), new(0, -45), new(0, -45), new(0, -45), } });
            // Same -68/-76 layout; key "Top Hat", file Hat_TopHat.tres.
            HatTypes.Add("Top Hat", new() { Name = "Top Hat", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_TopHat.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -76), new(0, -76), new(0, -76), } });
            // Same -68/-76 layout; last hat entry.
            HatTypes.Add("Wizard Hat", new() { Name = "Wizard Hat", SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Hats/Hat_Wizard.tres", null, Godot.ResourceLoader.CacheMode.Reuse), SpriteOffsets = new Godot.Vector2[] { new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -68), new(0, -76), new(0, -76), new(0, -76), } });
            
            // Nine ships, Spaceship_1 to Spaceship_9, whose numbers match the spaceship_<n> files
            // loaded per species above. Each RepairCost is a collection initializer whose
            // {material, amount} pairs call a two-argument Add on that cost object.
            NPCSpaceshipTypes = new();
            // The most expensive repair: 1000 IRON, 500 SULFUR and 250 STEEL, 1750 units in total.
            // Every later ship asks for 200, 100 and 50 of three materials, 350 in total.
            NPCSpaceshipTypes.Add("Spaceship_1", new()
            {
                SpaceshipTypeName = "Spaceship_1",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_1.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_1_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_1_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.IRON, 1000},
                    {Materials.SULFUR, 500},
                    {Materials.STEEL, 250},
                }
            });
            // Repair cost 200 ALUMINUM, 100 GOLD, 50 MERCURY.
            NPCSpaceshipTypes.Add("Spaceship_2", new()
            {
                SpaceshipTypeName = "Spaceship_2",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_2.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_2_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_2_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.ALUMINUM, 200},
                    {Materials.GOLD, 100},
                    {Materials.MERCURY, 50},
                }
            });
            // Repair cost 200 PLATINUM, 100 OSMIUM, 50 ZIRCONIUM.
            NPCSpaceshipTypes.Add("Spaceship_3", new()
            {
                SpaceshipTypeName = "Spaceship_3",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_3.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_3_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_3_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.PLATINUM, 200},
                    {Materials.OSMIUM, 100},
                    {Materials.ZIRCONIUM, 50},
                }
            });
            // Repair cost 200 VANADIUM, 100 CHROMIUM, 50 BORON.
            NPCSpaceshipTypes.Add("Spaceship_4", new()
            {
                SpaceshipTypeName = "Spaceship_4",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_4.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_4_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_4_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.VANADIUM, 200},
                    {Materials.CHROMIUM, 100},
                    {Materials.BORON, 50},
                }
            });
            // Repair cost 200 MOLYBDENUM, 100 BERYLLIUM, 50 NEODYMIUM.
            NPCSpaceshipTypes.Add("Spaceship_5", new()
            {
                SpaceshipTypeName = "Spaceship_5",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_5.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_5_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_5_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.MOLYBDENUM, 200},
                    {Materials.BERYLLIUM, 100},
                    {Materials.NEODYMIUM, 50},
                }
            });
            // Repair cost 200 BISMUTH, 100 ANTIMONY, 50 XENON.
            NPCSpaceshipTypes.Add("Spaceship_6", new()
            {
                SpaceshipTypeName = "Spaceship_6",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_6.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_6_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_6_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.BISMUTH, 200},
                    {Materials.ANTIMONY, 100},
                    {Materials.XENON, 50},
                }
            });
            // Repair cost 200 TUNGSTEN, 100 HAFNIUM, 50 IRIDIUM.
            NPCSpaceshipTypes.Add("Spaceship_7", new()
            {
                SpaceshipTypeName = "Spaceship_7",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_7.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_7_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_7_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.TUNGSTEN, 200},
                    {Materials.HAFNIUM, 100},
                    {Materials.IRIDIUM, 50},
                }
            });
            // Repair cost 200 SILICON, 100 NICKEL, 50 MAGNESIUM.
            NPCSpaceshipTypes.Add("Spaceship_8", new()
            {
                SpaceshipTypeName = "Spaceship_8",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_8.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_8_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_8_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.SILICON, 200},
                    {Materials.NICKEL, 100},
                    {Materials.MAGNESIUM, 50},
                }
            });
            // Repair cost 200 PROMETHIUM, 100 DYSPROSIUM, 50 CESIUM; the last ship.
            NPCSpaceshipTypes.Add("Spaceship_9", new()
            {
                SpaceshipTypeName = "Spaceship_9",
                SpriteFrames = Godot.ResourceLoader.Load<Godot.SpriteFrames>("res://Art/Spaceship/Spaceship_9.tres", null, Godot.ResourceLoader.CacheMode.Reuse),
                Broken = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_9_fully_broken.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Repaired = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Spaceship/spaceship_9_fully_healed.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                RepairCost = new()
                {
                    {Materials.PROMETHIUM, 200},
                    {Materials.DYSPROSIUM, 100},
                    {Materials.CESIUM, 50},
                }
            });
            
            // Toggleable upgrades keyed by the same string as their UpgradeName. Each has an on
            // and off icon and a one-letter LabelText; only Jetpack and Flashlight also carry
            // LevelIcons.
            ToggleableTools = new();
            // Four level icons, level 1 to level 4, held in that order in the array; label J.
            ToggleableTools.Add("Jetpack", new ToggleableTool()
            {
                Icon_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_jetpack_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Icon_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_jetpack_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                UpgradeName = "Jetpack",
                LabelText = "J",
                TooltipLocId = "tooltip_jetpack",
                LevelIcons = new Godot.Texture2D[]
                {
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_jetpack_level_1.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_jetpack_level_2.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_jetpack_level_3.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_jetpack_level_4.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                }
            });
            // No LevelIcons, so that property keeps its default; label V.
            ToggleableTools.Add("HeatVision", new ToggleableTool()
            {
                Icon_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_heatvision_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Icon_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_heatvision_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                UpgradeName = "HeatVision",
                LabelText = "V",
                TooltipLocId = "tooltip_heat_vision"
            });
            // No LevelIcons; label H.
            ToggleableTools.Add("Helmet", new ToggleableTool()
            {
                Icon_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_helmet_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Icon_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_helmet_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                UpgradeName = "Helmet",
                LabelText = "H",
                TooltipLocId = "tooltip_helmet"
            });
            // Three level icons, but the first two load the same icon_flashlight.png, so the cache
            // gives both slots one texture object and only the third differs.
            ToggleableTools.Add("Flashlight", new ToggleableTool()
            {
                Icon_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_flashlight_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Icon_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_flashlight_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                UpgradeName = "Flashlight",
                LabelText = "F",
                TooltipLocId = "tooltip_flashlight",
                LevelIcons = new Godot.Texture2D[]
                {
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_flashlight.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_flashlight.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                    Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/icon_flashlight_2.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                }
            });
            // No LevelIcons; label C.
            ToggleableTools.Add("Compass", new ToggleableTool()
            {
                Icon_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_compass_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Icon_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_compass_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                UpgradeName = "Compass",
                LabelText = "C",
                TooltipLocId = "tooltip_compass",

            });
            // Label X, unlike the other labels which take the first letter of the key.
            ToggleableTools.Add("RadiationResist", new ToggleableTool()
            {
                Icon_On = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_radsuit_on.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                Icon_Off = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/toggleable_tool_icon_radsuit_off.png", null, Godot.ResourceLoader.CacheMode.Reuse),
                UpgradeName = "RadiationResist",
                LabelText = "X",
                TooltipLocId = "tooltip_radsuit",

            });

            // Each element is a parenthesized tuple, so the collection initializer calls a
            // one-argument Add with a (key, settings) tuple, not the two-argument Add used by the
            // other tables. Keys are TutorialGoalId names via ToString, while Id stores the enum
            // value itself. Goal icons are loaded with the default type hint and cache mode.
            TutorialGoals = new()
            {
                (TutorialGoalId.BasicMovement.ToString(), new()
                {
                    Id = TutorialGoalId.BasicMovement,
                    LocId = "TUTORIAL_GOAL_MOVEMENT",
                    Icon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Icons/tutorial_goal_movement.png"),
                    Subgoals = new TutorialSubgoalSettings[]
                    {
                        new(){
                            // All five movement subgoals set a ReplacementFunc from Tutorial, and
                            // none sets CompletesGoal.
                            Id =  TutorialSubgoalId.ToggleHoverMode,
                            LocId = "TUTORIAL_SUBGOAL_HOVER_MODE",
                            ReplacementFunc = Tutorial.ToggleHoverMode,
                        },
                        new(){
                            Id =  TutorialSubgoalId.PressUp,
                            LocId = "TUTORIAL_SUBGOAL_UP",
                            ReplacementFunc = Tutorial.PressUp,
                        },
                        new(){
                            Id =  TutorialSubgoalId.PressDown,
                            LocId = "TUTORIAL_SUBGOAL_DOWN",
                            ReplacementFunc = Tutorial.PressDown,
                        },
                        new(){
                            Id =  TutorialSubgoalId.PressLeft,
                            LocId = "TUTORIAL_SUBGOAL_LEFT",
                            ReplacementFunc = Tutorial.PressLeft,
                        },
                        new(){
                            Id =  TutorialSubgoalId.PressRight,
                            LocId = "TUTORIAL_SUBGOAL_RIGHT",
                            ReplacementFunc = Tutorial.PressRight,
                        },
                    },
        
                }),
                (TutorialGoalId.MoreControls.ToString(), new()
                {
                    Id = TutorialGoalId.MoreControls,
                    LocId = "TUTORIAL_GOAL_CONTROLS",
                    Icon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Icons/tutorial_goal_controls.png"),
                    Subgoals = new TutorialSubgoalSettings[]
                    {
                        new(){
                            // All five control subgoals set a ReplacementFunc, covering tool and
                            // material cycling and opening the player menu.
                            Id =  TutorialSubgoalId.PressNextTool,
                            LocId = "TUTORIAL_SUBGOAL_NEXT_TOOL",
                            ReplacementFunc = Tutorial.PressNextTool,
                        },
                        new(){
                            Id =  TutorialSubgoalId.PressPrevTool,
                            LocId = "TUTORIAL_SUBGOAL_PREV_TOOL",
                            ReplacementFunc = Tutorial.PressPrevTool,
                        },
                        new(){
                            Id =  TutorialSubgoalId.PressNextMaterial,
                            LocId = "TUTORIAL_SUBGOAL_NEXT_MATERIAL",
                            ReplacementFunc = Tutorial.PressNextMaterial,
                        },
                        new(){
                            Id =  TutorialSubgoalId.PressPrevMaterial,
                            LocId = "TUTORIAL_SUBGOAL_PREV_MATERIAL",
                            ReplacementFunc = Tutorial.PressPrevMaterial,
                        },
                        new(){
                            Id =  TutorialSubgoalId.OpenPlayerMenu,
                            LocId = "TUTORIAL_SUBGOAL_OPEN_PLAYER_MENU",
                            ReplacementFunc = Tutorial.OpenPlayerMenu,
                        },
                    },
                }),
                (TutorialGoalId.HandTool.ToString(), new()
                {
                    Id = TutorialGoalId.HandTool,
                    LocId = "TUTORIAL_GOAL_HAND_TOOL",
                    Icon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Icons/tutorial_goal_hand_tool.png"),
                    Subgoals = new TutorialSubgoalSettings[]
                    {
                        new(){
                            // Two subgoals, pick up and drop, both with a ReplacementFunc.
                            Id =  TutorialSubgoalId.PickUp,
                            LocId = "TUTORIAL_SUBGOAL_PICKUP",
                            ReplacementFunc = Tutorial.PickUp,
                        },
                        new(){
                            Id =  TutorialSubgoalId.Drop,
                            LocId = "TUTORIAL_SUBGOAL_DROP",
                            ReplacementFunc = Tutorial.Drop,
                        },
                    },
                }),
                (TutorialGoalId.Firestarter.ToString(), new()
                {
                    Id = TutorialGoalId.Firestarter,
                    LocId = "TUTORIAL_GOAL_FIRESTARTER",
                    Icon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Icons/tutorial_goal_firestarter.png"),
                    Subgoals = new TutorialSubgoalSettings[]
                    {
                        new(){
                            // The first three subgoals set a ReplacementFunc; the last,
                            // UpgradeFirestarter, sets none but is one of only two subgoals in
                            // this list with CompletesGoal = true.
                            Id =  TutorialSubgoalId.GetFlint,
                            LocId = "TUTORIAL_SUBGOAL_GET_FLINT",
                            ReplacementFunc = Tutorial.GetFlint,
                        },
                        new(){
                            Id =  TutorialSubgoalId.GetPyrite,
                            LocId = "TUTORIAL_SUBGOAL_GET_PYRITE",
                            ReplacementFunc = Tutorial.GetPyrite,
                        },
                        new(){
                            Id =  TutorialSubgoalId.OpenUpgradesTab,
                            LocId = "TUTORIAL_SUBGOAL_OPEN_UPGRADES",
                            ReplacementFunc = Tutorial.OpenUpgradesTab,
                        },
                        new(){
                            Id =  TutorialSubgoalId.UpgradeFirestarter,
                            LocId = "TUTORIAL_SUBGOAL_BUY_FIRESTARTER",
                            CompletesGoal = true,
                        },
                    },
                }),
                (TutorialGoalId.CopperDrill.ToString(), new()
                {
                    Id = TutorialGoalId.CopperDrill,
                    LocId = "TUTORIAL_GOAL_COPPER_DRILL",
                    Icon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Icons/tutorial_goal_copper_drill.png"),
                    Subgoals = new TutorialSubgoalSettings[]
                    {
                        new(){
                            // The first three subgoals set neither ReplacementFunc nor
                            // CompletesGoal, GetCopper sets a ReplacementFunc, and
                            // UpgradeCopperDrill is the other subgoal here with CompletesGoal =
                            // true.
                            Id =  TutorialSubgoalId.DrillCuprite,
                            LocId = "TUTORIAL_SUBGOAL_DRILL_CUPRITE",
                        },
                        new(){
                            Id =  TutorialSubgoalId.DropWood,
                            LocId = "TUTORIAL_SUBGOAL_MAKE_A_WOOD_PILE",
                        },
                        new(){
                            Id =  TutorialSubgoalId.SetWoodOnFire,
                            LocId = "TUTORIAL_SUBGOAL_SET_WOOD_ON_FIRE",
                        },
                        new(){
                            Id =  TutorialSubgoalId.GetCopper,
                            LocId = "TUTORIAL_SUBGOAL_GET_COPPER",
                            ReplacementFunc = Tutorial.GetCopper,
                        },
                        new(){
                            Id =  TutorialSubgoalId.UpgradeCopperDrill,
                            LocId = "TUTORIAL_SUBGOAL_BUY_COPPER_DRILL_UPGRADE",
                            CompletesGoal = true,
                        },
                    }
                }),
                (TutorialGoalId.Hammer.ToString(), new()
                {
                    Id = TutorialGoalId.Hammer,
                    LocId = "TUTORIAL_GOAL_HAMMER",
                    Icon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Icons/tutorial_goal_hammer.png"),
                    Subgoals = new TutorialSubgoalSettings[]
                    {
                        new(){
                            // Only GetIron sets a ReplacementFunc, and no subgoal in this goal
                            // sets CompletesGoal.
                            Id =  TutorialSubgoalId.DrillHematite,
                            LocId = "TUTORIAL_SUBGOAL_DRILL_HEMATITE",
                        },
                        new(){
                            Id =  TutorialSubgoalId.GetIron,
                            LocId = "TUTORIAL_SUBGOAL_GET_IRON",
                            ReplacementFunc = Tutorial.GetIron,
                        },
                        new(){
                            Id =  TutorialSubgoalId.UpgradeHammer,
                            LocId = "TUTORIAL_SUBGOAL_BUY_HAMMER_UPGRADE"
                        },
                        new(){
                            Id =  TutorialSubgoalId.FreeBuildWithHammer,
                            LocId = "TUTORIAL_SUBGOAL_FREE_DRAW"
                        },
                        new(){
                            Id =  TutorialSubgoalId.LineDrawWithHammer,
                            LocId = "TUTORIAL_SUBGOAL_LEFT_SHIFT_DRAW"
                        },
                    }
                }),
                (TutorialGoalId.HelpGuideSystem.ToString(), new()
                {
                    Id = TutorialGoalId.HelpGuideSystem,
                    LocId = "TUTORIAL_GOAL_ACCESS_HINTS",
                    Icon = Godot.ResourceLoader.Load<Godot.Texture2D>("res://Art/Icons/tutorial_goal_helpsystem.png"),
                    Subgoals = new TutorialSubgoalSettings[]
                    {
                        new(){
                            // Three subgoals with neither ReplacementFunc nor CompletesGoal; this
                            // is the last goal, so the list holds seven goals in all.
                            Id =  TutorialSubgoalId.OpenHelp,
                            LocId = "TUTORIAL_SUBGOAL_OPEN_HELP_GUIDE"
                        },
                        new(){
                             Id =  TutorialSubgoalId.UnlockHelpForgeDesign,
                            LocId = "TUTORIAL_SUBGOAL_UNLOCK_FORGE_DESIGN_NODE"
                        },
                        new(){
                             Id =  TutorialSubgoalId.AccessHelpForgeDesign,
                            LocId = "TUTORIAL_SUBGOAL_VISIT_FORGE_DESIGN_NODE"
                        },

                    }
                }),
            };

        }
    }
}
