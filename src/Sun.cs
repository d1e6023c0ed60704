/*
 * Init gathers the child Planet nodes Planet_1 to Planet_4, gives each a zero-based index and
 * pairs it by position with an elliptical orbit setting. Process advances each planet and then
 * places it on its ellipse, so Init must run first.
 */
using Atomcraft;
using Godot;
using System.Collections.Generic;

public partial class Sun : Control
{
    private List<PlanetOrbitSettings> PlanetOrbitSettings;

    private float ElapsedTime;

    public List<Planet> Planets { get; private set; }

    public void Init()
    {
        Planets = new List<Planet>();

        // 逐一初始化 Planet1 - Planet4
        for (int i = 1; i <= 4; i++)
        {
            var planet = GetNode<Planet>($"Planet_{i}");
            planet.Init(i - 1);
            Planets.Add(planet);
        }

        PlanetOrbitSettings = new List<PlanetOrbitSettings>
        {
            new PlanetOrbitSettings { Radius_X = 12f, Radius_Y = 12f, Speed = 0.5f },
            new PlanetOrbitSettings { Radius_X = 27f, Radius_Y = 19f, Speed = 0.3f },
            new PlanetOrbitSettings { Radius_X = 37.5f, Radius_Y = 27f, Speed = 0.2f },
            new PlanetOrbitSettings { Radius_X = 52.5f, Radius_Y = 34f, Speed = 0.1f }
        };
    }

    public void Process(float delta)
    {
        for (int i = 0; i < Planets.Count; i++)
        {
            var planet = Planets[i];
            planet.Process(delta);

            var settings = PlanetOrbitSettings[i];
            // Angle comes from the global Game.Tick rather than from delta, so Speed is radians
            // per 64 ticks; tick 128 at speed 0.5 gives 1 radian.
            float angle = settings.Speed * (Game.Tick / 64f);

            float x = settings.Radius_X * Mathf.Cos(angle);
            float y = settings.Radius_Y * Mathf.Sin(angle);

            // Unequal radii make the path an ellipse, centred on this node's origin because each
            // planet is a direct child.
            planet.Position = new Vector2(x, y);
        }
    }
}
