/*
 * Builds color samplers keyed by material name. Each factory takes a BaseMaterial and returns a
 * ColorSampler that maps pixel coordinates and a tick to a color. Most factories precompute a
 * small color table from the material's base color, so the returned closure only indexes it by x,
 * y or tick. Init fills Lookup and then the three random noise patterns. This works because the
 * lambdas read those static fields only when a factory is invoked, so factories must not run
 * before Init finishes. The noise values differ on every run.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public static class MaterialColorDelegates {
	public static Dictionary<string, ColorSamplerFactory> Lookup;

	public static void Init() {
		Lookup = new Dictionary<string, ColorSamplerFactory>() {
			{ "MetalBits",               m => BuildStaticPatternSampler(m, MetallicShavings, Colors.White,    0.9f) },
			{ "Granite",                 m => BuildStaticPatternSampler(m, GranitePattern,    Colors.DarkGray, 0.5f) },
			{ "Crystal",                 m => BuildStaticPatternSampler(m, CrystalPattern,    Colors.White,    0.5f) },
			{ "Gravel",                  m => BuildStaticPatternSampler(m, GravelNoisePattern, Colors.Black,   0.5f) },
			{ "Sand",                    m => BuildStaticPatternSampler(m, SandNoisePattern,   Colors.White,   0.5f) },
			{ "Dirt",                    m => BuildStaticPatternSampler(m, DirtNoisePattern,   Colors.Black,   0.15f) },
			{ "Bark",                    m => BuildStaticPatternSampler(m, BarkNoisePattern,   DarkerOrange,   0.25f) },
			{ "Lava",                    m => BuildOscillatingPatternSampler(m, SandNoisePattern, Colors.Yellow, 0.5f) },
			{ "CheckerPulse",            m => BuildCheckerPulseSampler(m, 1) },
			{ "LeftConveyor",            m => BuildConveyorSampler(m, 1) },
			{ "RightConveyor",           m => BuildConveyorSampler(m, -1) },
			{ "Limestone",               m => BuildLimestoneSampler(m) },
			{ "Sideways",                m => BuildSidewaysSampler(m) },

			{ "Ruby",                    m => (x,y,tick) => Twinkle(x,y,tick, Colors.Red)   },
			{ "Garnet",                  m => (x,y,tick) => Twinkle(x,y,tick, Colors.Orange)},
			{ "Topaz",                   m => (x,y,tick) => Twinkle(x,y,tick, Colors.Yellow)},
			{ "Emerald",                 m => (x,y,tick) => Twinkle(x,y,tick, Colors.Green) },
			{ "Sapphire",                m => (x,y,tick) => Twinkle(x,y,tick, Colors.Blue)  },
			{ "Amethyst",                m => (x,y,tick) => Twinkle(x,y,tick, Colors.Purple)},
			{ "Diamond",                 m => (x,y,tick) => Twinkle(x,y,tick, Colors.White) },

			{ "SparklyMetal",            m => {
				                            // The metallic table is built once per factory call,
				                            // and Twinkle then replaces some of its shaving colors
				                            // with white.
				                            var metalSampler = BuildStaticPatternSampler(m,
					                            MetallicShavings, Colors.White, 0.9f);
				                            return (x,y,tick) => Twinkle(x,y,tick, metalSampler(x,y,tick));
			                            }}
		};

		// GD.Randf returns values from 0 to 1, so each 64 by 64 gravel and dirt weight falls in
		// that range before scale is applied.
		GravelNoisePattern = new float[64, 64];
		for (int i = 0; i < 64; i++) {
			for (int j = 0; j < 64; j++) {
				GravelNoisePattern[i, j] = GD.Randf();
			}
		}

		SandNoisePattern = new float[64, 64];
		for (int i = 0; i < 64; i++) {
			for (int j = 0; j < 64; j++) {
				// Maps each value into 0.5 to 1, so sand and lava always blend at least half their
				// scale; with scale 0.5, the lerp weight runs from 0.25 to 0.5.
				SandNoisePattern[i, j] = (GD.Randf() + 1) * 0.5f;
			}
		}

		DirtNoisePattern = new float[64, 64];
		for (int i = 0; i < 64; i++) {
			for (int j = 0; j < 64; j++) {
				DirtNoisePattern[i, j] = GD.Randf();
			}
		}
	}

	/// <summary>
	/// Builds a sampler whose per‐(x,y) color is precomputed by sampling a  
	/// 2D float[,] array and lerping toward blendTarget by that value times scale.
	/// </summary>
	/// <param name="pattern">Precomputed noise pattern, w×h</param>
	static ColorSampler BuildStaticPatternSampler(
			BaseMaterial baseMaterial,
			float[,]     pattern,
			Color        blendTarget,
			float        scale
	) {
		int w = pattern.GetLength(0);
		int h = pattern.GetLength(1);

		// Precomputing every blended color here means the returned sampler only does a table
		// lookup per pixel.
		Color[,] lut = new Color[w, h];
		for (int x = 0; x < w; x++) {
			for (int y = 0; y < h; y++) {
				lut[x, y] = baseMaterial.Color.Lerp(blendTarget, pattern[x, y] * scale);
			}
		}

		return delegate(int x, int y, int tick) {
			// Coordinates wrap with %, so the pattern tiles every w by h pixels; with the 9 by 9
			// metal pattern, x = 10 reads column 1. The tick is ignored, so the pattern never
			// moves.
			return lut[x % w, y % h];
		};
	}

	/// <summary>
	/// A ColorSampler that cycles through four tinted shades of the base color
	/// according to (x+y+tick)&amp;3, in reverse order for a non-positive direction.
	/// </summary>
	static ColorSampler BuildCheckerPulseSampler(BaseMaterial baseMaterial, int direction) {
		var states = new[] {
			baseMaterial.Color.Lerp(Colors.LightGray, .75f),
			baseMaterial.Color.Lerp(Colors.White, .75f),
			baseMaterial.Color.Lerp(Colors.LightGray, .75f),			
			baseMaterial.Color.Lerp(Colors.DarkGray, .75f)
		};

		if (direction > 0) {
			return (x, y, tick) => {
				// For x = 2, y = 3 and tick = 5, the index is 10, and 10 & 3 = 2 picks the first
				// light gray state. The reverse sampler below reads 3 - 2 = 1, the white state.
				var index = (uint)(x + y + tick);
				return states[index & 0b11];
			};
		}

		return (x, y, tick) => {
			var index = (uint)(x + y + tick);
			return states[3 - (index & 0b11)];
		};
	}

	static ColorSampler BuildConveyorSampler(BaseMaterial baseMaterial, int direction) {
		var states = new[] {
			baseMaterial.Color.Lerp(Colors.White, .75f),
			baseMaterial.Color.Lerp(Colors.LightGray, .75f),
			baseMaterial.Color.Lerp(Colors.Gray, .75f),
			baseMaterial.Color.Lerp(Colors.DarkGray, .75f)
		};

		if (direction > 0) {
			// Adding tick shifts each column's shade by one step per tick, so four-wide bands
			// scroll along x. For x = 1 and tick = 2, this sampler picks index 3 (dark gray). The
			// other direction computes (1 - 2) & 3 = 3 and reads 3 - 3 = 0 (white).
			return (x, y, tick) => states[(x + tick) & 0b11];
		}

		return (x, y, tick) => states[3 - ((x - tick) & 0b11)];
	}

	static ColorSampler BuildLimestoneSampler(BaseMaterial baseMaterial) {
		var states = new[] {
			baseMaterial.Color.Lerp(Colors.LightGray, .333f),
			baseMaterial.Color.Lerp(Colors.White, .333f),
			baseMaterial.Color.Lerp(Colors.LightGray, .333f),
			baseMaterial.Color.Lerp(Colors.DarkGray, .333f)
		};

		// Only x chooses the shade, so limestone shows fixed vertical stripes that repeat every
		// four columns.
		return (x, y, tick) => states[x & 0b11];
	}

	static readonly int[] OscillationOffsets = BuildOscillationOffsets();

	/// <summary>
	/// Fills the offsets 0 through 7 in order, so offsets[tick % 8] equals tick % 8.
	/// </summary>
	static int[] BuildOscillationOffsets() {
		var arr = new int[8];
		int i = 0;
		for (int t = 0; t < 8; t++) {
			arr[i++] = t;
		}
		return arr;
	}

	static float[,] GravelNoisePattern;
	static float[,] SandNoisePattern;
	static float[,] DirtNoisePattern;

	static ColorSampler BuildOscillatingPatternSampler(
			BaseMaterial baseMaterial,
			float[,]     pattern,
			Color        blendTarget,
			float        scale
	) {
		int w = pattern.GetLength(0);
		int h = pattern.GetLength(1);

		var lut = new Color[w, h];
		for (int x = 0; x < w; x++)
		for (int y = 0; y < h; y++)
			lut[x, y] = baseMaterial.Color.Lerp(blendTarget, pattern[x, y] * scale);

		var offsets = OscillationOffsets;
		int period = offsets.Length;  

		return delegate(int x, int y, int tick) {
			// The phase climbs 0 to 7 over eight ticks and then jumps back, sliding the lava
			// pattern sideways by up to seven columns.
			int ph = offsets[tick % period];

			// The extra + w and second % keep sx between 0 and w - 1 even when x + ph is negative;
			// with w = 64, x = -3 and ph = 1, sx = 62.
			int sx = ((x + ph) % w + w) % w;
			return lut[sx, y % h];
		};
	}		

	static ColorSampler BuildSidewaysSampler(BaseMaterial baseMaterial) {
		var states = new[] {
			baseMaterial.Color.Lerp(Colors.White, .333f),
			baseMaterial.Color.Lerp(Colors.LightGray, .333f),
			baseMaterial.Color.Lerp(Colors.DarkGray, .333f),
		};
		// Only y chooses the shade, giving horizontal stripes that repeat every three rows and
		// never change with tick.
		return (x, y, tick) => states[y % 3];
	}

	public static Color Twinkle(int x, int y, int tick, Color color) {
		// The color turns white only when the roll for this position and tick is a multiple of 20.
		var r = RNG.Roll(new Vector2I(x, y), tick);
		if (r % 20 != 0) {
			return color;
		}
		return Colors.White;
	}

	static readonly float[,] MetallicShavings = {
		{ 0.5f,   1.0f,  0.75f, 0.5f,   1.0f,  0.75f, 1.0f,  0.75f, 0.5f  },
		{ 1.0f,  0.75f,  0.5f,  1.0f,  0.75f, 1.0f,  0.75f, 0.5f,  0.5f  },
		{ 0.75f, 0.5f,   1.0f,  0.75f, 0.5f,  0.75f, 0.5f,  1.0f,  0.75f },
		{ 0.75f, 0.5f,  0.75f, 0.5f,   1.0f,  0.75f, 1.0f,  0.75f, 1.0f  },
		{ 0.5f,  1.0f,  0.75f, 1.0f,  0.75f, 0.5f,  0.75f, 1.0f,  0.75f },
		{ 1.0f,  0.75f, 0.5f,  0.75f, 0.5f,  1.0f,  0.75f, 0.75f, 0.5f  },
		{ 0.75f, 0.5f,  1.0f,  0.75f, 1.0f,  0.75f, 0.5f,  1.0f,  0.75f },
		{ 0.5f,  1.0f,  0.75f, 0.5f,  0.75f, 0.5f,  1.0f,  0.75f, 0.5f  },
		{ 1.0f,  0.75f, 0.5f,  0.5f,  0.5f,  1.0f,  0.75f, 0.5f,  0.5f  }
	};

	static readonly float[,] GranitePattern = {
		{ 0.5f,  1.0f,  1.0f,   1.0f,   1.0f,  0.5f  },
		{ 0.5f,  1.0f,  0.5f,   0.5f,   0.5f,  1.0f  },
		{ 1.0f,  0.5f,  1.0f,   1.0f,   0.5f,  1.0f  },
		{ 1.0f,  0.5f,  1.0f,   1.0f,   0.5f,  1.0f  },
		{ 1.0f,  0.5f,  1.0f,   0.5f,   0.5f,  1.0f  },
		{ 0.5f,  1.0f,  0.5f,   1.0f,   1.0f,  0.5f  }
	};

	static readonly float[,] CrystalPattern = {
		{ 1.0f,  1.0f,  0.8f,   0.25f,  0.25f,  0.25f, 1.0f,  1.0f,  0.8f  },
		{ 0.8f,  0.8f,  0.75f,  0.25f,  0.25f,  1.0f,  1.0f,  0.8f,  0.25f },
		{ 0.8f,  0.8f,  0.75f,  0.25f,  1.0f,   1.0f,  0.8f,  0.25f, 0.25f },
		{ 0.8f,  1.0f,  0.8f,   0.9f,   0.9f,   0.8f,  0.25f, 0.25f, 0.25f },
		{ 1.0f,  0.8f,  0.25f,  0.8f,   0.8f,   0.75f, 0.25f, 0.25f, 1.0f  },
		{ 0.8f,  0.25f, 0.25f,  0.8f,   0.8f,   0.75f, 0.25f, 1.0f, 1.0f   },
		{ 0.25f, 0.25f, 0.25f,  1.0f,   1.0f,   0.8f,  0.9f,  0.9f,  0.8f  },
		{ 0.25f, 0.25f, 1.0f,   1.0f,   0.8f,  0.25f,  0.8f,  0.8f,  0.75f },
		{ 0.25f, 1.0f,  1.0f,   0.8f,  0.25f,  0.25f,  0.8f,  0.8f,  0.75f }
	};

	static readonly float[,] BarkNoisePattern = {
		{ 0.5f,  1.0f,  0.75f, 0.5f,   1.0f,  0.75f, 0.5f,  1.0f,  0.75f },
		{ 1.0f,  0.9f,  0.8f,  1.0f,   0.9f, 0.8f,  1.0f,  0.9f,   0.8f  },
		{ 1.0f,  0.8f,  0.5f,  1.0f,   0.8f, 0.5f,  1.0f,  0.8f,   0.5f  },
		{ 1.0f,  0.75f, 0.5f,  1.0f,   0.75f,0.5f,  1.0f,  0.75f, 0.5f  },
		{ 1.0f,  0.75f, 1.0f,  1.0f,   0.75f,1.0f,  1.0f,  0.75f, 1.0f  },
		{ 0.8f,  1.0f,  0.9f,  0.7f,   0.4f, 0.7f,  0.8f,  1.0f,  0.9f  },
		{ 0.5f,  1.0f,  0.8f,  0.6f,   0.3f, 0.4f,  0.5f,  1.0f,  0.8f  },
		{ 0.5f,  1.0f,  0.75f, 0.2f,   0.4f, 0.5f,  0.5f,  1.0f,  0.75f },
		{ 0.5f,  1.0f,  0.75f, 0.5f,   0.6f, 0.4f,  0.5f,  1.0f,  0.75f }
	};

	/// <summary>
	/// Scales each channel of DarkOrange to 20 percent with full alpha, giving the very dark target
	/// that bark blends toward.
	/// </summary>
	static Color DarkerOrange = new Color(
			Colors.DarkOrange.R * 0.2f,
			Colors.DarkOrange.G * 0.2f,
			Colors.DarkOrange.B * 0.2f,
			1
	);
}
