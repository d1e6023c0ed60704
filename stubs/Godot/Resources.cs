// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): resources and loading: res:// files, blank placeholders for art, silence for audio, Curve and Gradient .tres, images, translation.
// ResourceLoader picks the type from the path (and from a .tres file's own header), caches by path, and gives art
// that is not shipped as placeholders: a blank 16x16 texture, silent audio, an empty font or theme, sprite frames
// with one blank frame. PackedScene.Instantiate creates the scene's root class by reflection. Rendering resources
// (materials, meshes, tile sets) keep their values and draw nothing. No translation files exist: every message
// translates to itself.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Godot
{
    public partial class RefCounted : GodotObject
    {
        public new class MethodName : GodotObject.MethodName { }
        public new class PropertyName : GodotObject.PropertyName { }
        public new partial class SignalName : GodotObject.SignalName { }
    }

    public partial class Resource : RefCounted
    {
        public new class MethodName : RefCounted.MethodName { }
        public new class PropertyName : RefCounted.PropertyName { }
        public new partial class SignalName : RefCounted.SignalName { }

        /// <summary>The path it was loaded from or saved to ("" for one made in code or duplicated).</summary>
        public string ResourcePath { get; set; } = "";

        /// <summary>
        /// A new resource of the same class with the same values. Arrays, lists and dictionaries are copied;
        /// resources it refers to are shared, or duplicated too when <paramref name="subresources"/> is true.
        /// </summary>
        public Resource Duplicate(bool subresources = false)
        {
            var copy = (Resource)Activator.CreateInstance(GetType(), nonPublic: true);
            // Every instance field, public or private, from the concrete class up to GodotObject
            // is copied here, unlike Godot, which duplicates only the resource's stored
            // properties.
            for (var t = GetType(); t != null && t != typeof(GodotObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CopyValue(f.GetValue(this), subresources));
            copy.ResourcePath = "";
            return copy;
        }

        private static object CopyValue(object value, bool subresources)
        {
            switch (value)
            {
                case null:
                    return null;
                case Resource r:
                    return subresources ? r.Duplicate(true) : r;
                case System.Array a:
                    var arr = (System.Array)a.Clone();
                    if (subresources)
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Resource sub) arr.SetValue(sub.Duplicate(true), i);
                    return arr;
                case System.Collections.IEnumerable when value is not string && value.GetType().IsGenericType:
                    try { return Activator.CreateInstance(value.GetType(), value); }
                    catch (Exception) { return value; }
                default:
                    return value;
            }
        }
    }

    /// <summary>Loads resources by path (res://, user:// or absolute), cached by path.</summary>
    public static partial class ResourceLoader
    {
        public enum CacheMode : long { Ignore = 0, Reuse = 1, Replace = 2, IgnoreDeep = 3, ReplaceDeep = 4 }

        private static readonly Dictionary<string, Resource> Cache = new();

        /// <summary>
        /// The resource at the path, of the type its extension (and a .tres file's header, or else its folder)
        /// gives. Art that is not shipped loads as a placeholder; a missing Curve or Gradient is null with an
        /// error, as for any missing data file.
        /// </summary>
        public static Resource Load(string path, string typeHint = "", CacheMode cacheMode = CacheMode.Reuse)
        {
            if (string.IsNullOrEmpty(path))
            {
                GD.PrintErr("ERROR: Path to resource is empty.");
                return null;
            }
            bool useCache = cacheMode is CacheMode.Reuse or CacheMode.Replace or CacheMode.ReplaceDeep;
            lock (Cache)
            {
                if (cacheMode == CacheMode.Reuse && Cache.TryGetValue(path, out var cached)) return cached;
            }
            var resource = Create(path, typeHint);
            if (resource == null) return null;
            resource.ResourcePath = path;
            if (useCache)
                lock (Cache) Cache[path] = resource;
            return resource;
        }

        /// <summary>As <see cref="Load(string,string,CacheMode)"/>; null (with an error) when the resource is not a T.</summary>
        public static T Load<T>(string path, string typeHint = null, CacheMode cacheMode = CacheMode.Reuse) where T : class
        {
            var resource = Load(path, typeHint ?? typeof(T).Name, cacheMode);
            if (resource == null || resource is T) return resource as T;
            GD.PrintErr($"ERROR: Resource at '{path}' is a {resource.GetType().Name}, not a {typeof(T).Name}.");
            return null;
        }

        /// <summary>True when the file exists, or when it is art that loads as a placeholder.</summary>
        public static bool Exists(string path, string typeHint = "")
        {
            if (string.IsNullOrEmpty(path)) return false;
            if (File.Exists(ProjectPaths.Globalize(path))) return true;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            // A missing file still counts as present here when its extension loads as placeholder
            // art (image, audio, scene, font), or when it is a .tres or .res outside the curve and
            // gradient folders, unlike Godot, which returns false for a missing file.
            return ext is ".tres" or ".res" ? TypeByFolder(path) is not ("Curve" or "Gradient") : KindOf(ext) != null;
        }

        private static string KindOf(string ext) => ext switch
        {
            ".png" or ".jpg" or ".jpeg" or ".svg" or ".webp" or ".bmp" or ".tga" => "Texture2D",
            ".wav" => "AudioStreamWav",
            ".ogg" or ".mp3" => "AudioStream",
            ".tscn" or ".scn" => "PackedScene",
            ".ttf" or ".otf" or ".fnt" or ".woff" or ".woff2" => "FontFile",
            _ => null,
        };

        private static Resource Create(string path, string typeHint)
        {
            string real = ProjectPaths.Globalize(path);
            bool exists = File.Exists(real);
            string ext = Path.GetExtension(path).ToLowerInvariant();
            switch (KindOf(ext))
            {
                // Every image path gives a new blank 16x16 Texture2D, whether or not the file
                // exists, unlike Godot, which imports the real image and fails on a missing file.
                case "Texture2D": return new Texture2D();
                case "AudioStreamWav": return new AudioStreamWav();
                // Ogg and mp3 paths give a silent base AudioStream without opening the file,
                // unlike Godot, which decodes the real audio into its format-specific stream
                // class.
                case "AudioStream": return new AudioStream();
                // The scene file is never read, so no node tree or saved values are loaded, unlike
                // Godot.
                case "PackedScene": return new PackedScene();
                case "FontFile": return new FontFile();
            }
            if (ext is ".tres" or ".res")
            {
                string text = exists && ext == ".tres" ? File.ReadAllText(real) : null;
                string type = (text != null ? TextResource.HeaderType(text) : null) ?? TypeByFolder(path);
                if (!exists && type is "Curve" or "Gradient")
                {
                    GD.PrintErr($"ERROR: Resource file not found: {path} (expected type: {(string.IsNullOrEmpty(typeHint) ? type : typeHint)})");
                    return null;
                }
                // Apart from Curve and Gradient, a .tres yields an empty instance of its type (or
                // a placeholder SpriteFrames) with none of the file's saved properties, unlike
                // Godot, which loads them.
                return type switch
                {
                    "Curve" => Curve.FromText(text),
                    "Gradient" => Gradient.FromText(text),
                    "SpriteFrames" => SpriteFrames.Placeholder(),
                    _ => NewOfType(type),
                };
            }
            GD.PrintErr(exists
                ? $"ERROR: No loader found for resource: {path} (expected type: {typeHint})"
                : $"ERROR: Resource file not found: {path} (expected type: {typeHint})");
            return null;
        }

        /// <summary>The type of a .tres without a readable header: by the folder it ships in.</summary>
        private static string TypeByFolder(string path)
        {
            string p = path.Replace('\\', '/');
            if (p.Contains("Scripts/Curves/")) return "Curve";
            if (p.Contains("Art/Gradients/")) return "Gradient";
            if (p.StartsWith("res://UI/", StringComparison.Ordinal) || p.Contains("/UI/")) return "Theme";
            return "SpriteFrames";
        }

        private static Resource NewOfType(string type)
        {
            var t = typeof(Resource).Assembly.GetType("Godot." + type);
            if (t != null && typeof(Resource).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(System.Type.EmptyTypes) != null)
                return (Resource)Activator.CreateInstance(t);
            return new Resource();
        }
    }

    /// <summary>Saves resources as Godot text resources: real contents for Curve and Gradient, the header for others.</summary>
    public static partial class ResourceSaver
    {
        [Flags]
        public enum SaverFlags : long
        {
            None = 0, RelativePaths = 1, BundleResources = 2, ChangePath = 4, OmitEditorProperties = 8,
            SaveBigEndian = 16, Compress = 32, ReplaceSubresourcePaths = 64
        }

        /// <summary>Writes the file; Ok only when it was written.</summary>
        public static Error Save(Resource resource, string path = "", SaverFlags flags = SaverFlags.None)
        {
            if (resource == null) { GD.PrintErr("ERROR: Can't save empty resource to path '" + path + "'."); return Error.InvalidParameter; }
            if (string.IsNullOrEmpty(path)) path = resource.ResourcePath;
            if (string.IsNullOrEmpty(path)) { GD.PrintErr("ERROR: Can't save resource without a path."); return Error.InvalidParameter; }
            string body = resource switch
            {
                Curve c => c.ToText(),
                Gradient g => g.ToText(),
                _ => "",
            };
            // This is always the text format, and holds only the header for types other than Curve
            // and Gradient. Godot writes every stored property and picks binary for .res. Of the
            // flags, only ChangePath has any effect here.
            string text = $"[gd_resource type=\"{resource.GetType().Name}\" format=3]\n\n[resource]\n{body}";
            try
            {
                File.WriteAllText(ProjectPaths.Globalize(path), text);
            }
            catch (Exception)
            {
                GD.PrintErr($"ERROR: Cannot save {resource.GetType().Name} resource to file '{path}'.");
                return Error.FileCantWrite;
            }
            if ((flags & SaverFlags.ChangePath) != 0) resource.ResourcePath = path;
            return Error.Ok;
        }
    }

    /// <summary>A scene that is not shipped: instantiating creates its root class, named after the scene file.</summary>
    public partial class PackedScene : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        public enum GenEditState : long { Disabled = 0, Instance = 1, Main = 2, MainInherited = 3 }

        private static readonly object TypesLock = new();
        private static Dictionary<string, List<System.Type>> _typesByName;
        private static int _assemblyCount;

        /// <summary>
        /// A new T, or the project class named like the scene file when it is a T (an AI_Bat for
        /// AI_Bat.tscn asked as Actor), named after the scene file.
        /// </summary>
        public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class
        {
            // A scene gives just its root class built by reflection, with no children or saved
            // properties, unlike Godot, which builds the whole saved tree. The edit state is
            // ignored.
            var type = SceneClass(typeof(T)) ?? typeof(T);
            var obj = (T)Activator.CreateInstance(type);
            if (obj is Node node)
            {
                node.IsSceneInstance = true;
                if (SceneName.Length > 0) node.Name = SceneName;
            }
            return obj;
        }

        /// <summary>The project class named like the scene file, or a plain Node.</summary>
        public Node Instantiate(GenEditState editState = GenEditState.Disabled) => Instantiate<Node>(editState);

        /// <summary>
        /// This is true even for a scene with no nodes, unlike Godot, which returns false when the
        /// scene holds no state.
        /// </summary>
        public bool CanInstantiate() => true;

        private string SceneName => Path.GetFileNameWithoutExtension(ResourcePath ?? "");

        private System.Type SceneClass(System.Type wanted)
        {
            if (SceneName.Length == 0) return null;
            lock (TypesLock)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (_typesByName == null || assemblies.Length != _assemblyCount)
                {
                    _assemblyCount = assemblies.Length;
                    _typesByName = new Dictionary<string, List<System.Type>>();
                    // Project assemblies first, this one last.
                    foreach (var asm in assemblies.OrderBy(a => a == typeof(Node).Assembly ? 1 : 0))
                    {
                        System.Type[] types;
                        try { types = asm.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        catch (Exception) { continue; }
                        foreach (var t in types)
                        {
                            if (!typeof(Node).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition
                                || t.GetConstructor(System.Type.EmptyTypes) == null) continue;
                            if (!_typesByName.TryGetValue(t.Name, out var list)) _typesByName[t.Name] = list = new List<System.Type>();
                            list.Add(t);
                        }
                    }
                }
                return _typesByName.TryGetValue(SceneName, out var found) ? found.FirstOrDefault(wanted.IsAssignableFrom) : null;
            }
        }
    }

    public partial class Texture : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }
    }

    /// <summary>A texture; as loaded from a file, a blank 16x16 placeholder.</summary>
    public partial class Texture2D : Texture
    {
        public new class MethodName : Texture.MethodName { }
        public new class PropertyName : Texture.PropertyName { }
        public new partial class SignalName : Texture.SignalName { }

        public int GetWidth() => SizeCore.X;

        public int GetHeight() => SizeCore.Y;

        public Vector2 GetSize() => new(SizeCore.X, SizeCore.Y);

        /// <summary>A new image with the texture's pixels (transparent for a placeholder).</summary>
        public Image GetImage() => ImageCore();

        /// <summary>
        /// A loaded texture reports 16x16 and yields a fully transparent image here, whatever the
        /// file holds, unlike Godot, which reports the imported image's real size and pixels.
        /// </summary>
        internal virtual Vector2I SizeCore => new(16, 16);

        internal virtual Image ImageCore() => Image.CreateEmpty(16, 16, false, Image.Format.Rgba8);
    }

    /// <summary>A texture holding a copy of an image.</summary>
    public partial class ImageTexture : Texture2D
    {
        public new class MethodName : Texture2D.MethodName { }
        public new class PropertyName : Texture2D.PropertyName { }
        public new partial class SignalName : Texture2D.SignalName { }

        private Image _image;

        public static ImageTexture CreateFromImage(Image image)
        {
            if (image == null || image.IsEmpty())
            {
                GD.PrintErr("ERROR: Invalid image: image is empty");
                return null;
            }
            var texture = new ImageTexture();
            texture.SetImage(image);
            return texture;
        }

        /// <summary>Replaces the texture with a copy of the image (any size).</summary>
        public void SetImage(Image image)
        {
            if (image == null || image.IsEmpty())
            {
                GD.PrintErr("ERROR: Invalid image");
                return;
            }
            _image = image.Copy();
        }

        /// <summary>Replaces the pixels with a copy of the image, which must have the texture's size and format.</summary>
        public void Update(Image image)
        {
            if (image == null || image.IsEmpty()) { GD.PrintErr("ERROR: Invalid image"); return; }
            if (_image == null) { GD.PrintErr("ERROR: Texture is not initialized."); return; }
            if (image.GetWidth() != _image.GetWidth() || image.GetHeight() != _image.GetHeight())
            {
                GD.PrintErr("ERROR: The new image dimensions must match the texture size.");
                return;
            }
            if (image.GetFormat() != _image.GetFormat())
            {
                GD.PrintErr("ERROR: The new image format must match the texture's image format.");
                return;
            }
            _image = image.Copy();
        }

        internal override Vector2I SizeCore => _image == null ? new Vector2I(0, 0) : new Vector2I(_image.GetWidth(), _image.GetHeight());

        internal override Image ImageCore() => _image?.Copy();
    }

    public partial class AudioStream : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }
    }

    /// <summary>Silence.</summary>
    public partial class AudioStreamWav : AudioStream
    {
        public new class MethodName : AudioStream.MethodName { }
        public new class PropertyName : AudioStream.PropertyName { }
        public new partial class SignalName : AudioStream.SignalName { }

        /// <summary>An empty (silent) stream when the file exists, else null with an error.</summary>
        public static AudioStreamWav LoadFromFile(string path, Collections.Dictionary options = null)
        {
            if (!File.Exists(ProjectPaths.Globalize(path)))
            {
                GD.PrintErr($"ERROR: Cannot open file '{path}'.");
                return null;
            }
            // The file's contents and the options are ignored, so the result is silent, unlike
            // Godot, which decodes the WAV data.
            return new AudioStreamWav();
        }
    }

    /// <summary>Animations of texture frames; a placeholder has "default" with one blank frame.</summary>
    public partial class SpriteFrames : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        private Dictionary<string, List<Texture2D>> _animations = new() { ["default"] = new List<Texture2D>() };

        internal static SpriteFrames Placeholder()
        {
            var frames = new SpriteFrames();
            frames._animations["default"].Add(new Texture2D());
            return frames;
        }

        public bool HasAnimation(StringName anim) => _animations.ContainsKey(anim);

        public string[] GetAnimationNames() => _animations.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray();

        public int GetFrameCount(StringName anim)
        {
            if (_animations.TryGetValue(anim, out var frames)) return frames.Count;
            GD.PrintErr($"ERROR: Animation '{anim}' doesn't exist.");
            return 0;
        }

        public Texture2D GetFrameTexture(StringName anim, int idx)
        {
            if (!_animations.TryGetValue(anim, out var frames)) { GD.PrintErr($"ERROR: Animation '{anim}' doesn't exist."); return null; }
            return idx >= 0 && idx < frames.Count ? frames[idx] : null;
        }
    }

    public partial class Font : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        /// <summary>One line: 0.6·fontSize wide per character, 1.2·fontSize high.</summary>
        public Vector2 GetStringSize(string text, HorizontalAlignment alignment = HorizontalAlignment.Left, float width = -1, int fontSize = 16,
            TextServer.JustificationFlag justificationFlags = TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound,
            TextServer.Direction direction = TextServer.Direction.Auto, TextServer.Orientation orientation = TextServer.Orientation.Horizontal)
            => new((text ?? "").Length * 0.6f * fontSize, fontSize * 1.2f);

        /// <summary>
        /// Lines split at line breaks and, when <paramref name="width"/> is positive, wrapped at that width
        /// (0.6·fontSize per character); 1.2·fontSize high per line.
        /// </summary>
        public Vector2 GetMultilineStringSize(string text, HorizontalAlignment alignment = HorizontalAlignment.Left, float width = -1, int fontSize = 16,
            int maxLines = -1, TextServer.LineBreakFlag brkFlags = TextServer.LineBreakFlag.Mandatory | TextServer.LineBreakFlag.WordBound,
            TextServer.JustificationFlag justificationFlags = TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound,
            TextServer.Direction direction = TextServer.Direction.Auto, TextServer.Orientation orientation = TextServer.Orientation.Horizontal)
        {
            // Every character here counts as 0.6·fontSize wide, and alignment, justification,
            // direction and orientation are ignored, unlike Godot, which measures the font's real
            // glyphs.
            float charWidth = 0.6f * fontSize, widest = 0;
            int lines = 0;
            foreach (var paragraph in (text ?? "").Replace("\r", "").Split('\n'))
            {
                float w = paragraph.Length * charWidth;
                // Wrapping divides the paragraph's estimated width by the given width (for
                // example, 30 characters at size 10 is 180, which at width 100 gives 2 lines). The
                // break flags are ignored, unlike Godot, which breaks at word boundaries.
                int n = width > 0 && w > width ? (int)Math.Ceiling(w / width) : 1;
                lines += n;
                widest = Math.Max(widest, width > 0 ? Math.Min(w, width) : w);
            }
            if (maxLines > 0) lines = Math.Min(lines, maxLines);
            return new Vector2(widest, lines * fontSize * 1.2f);
        }
    }

    public partial class FontFile : Font
    {
        public new class MethodName : Font.MethodName { }
        public new class PropertyName : Font.PropertyName { }
        public new partial class SignalName : Font.SignalName { }
    }

    public partial class Theme : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }
    }

    public partial class TextServer : RefCounted
    {
        public new class MethodName : RefCounted.MethodName { }
        public new class PropertyName : RefCounted.PropertyName { }
        public new partial class SignalName : RefCounted.SignalName { }

        [Flags]
        public enum JustificationFlag : long
        {
            None = 0, Kashida = 1, WordBound = 2, TrimEdgeSpaces = 4, AfterLastTab = 8, ConstrainEllipsis = 16,
            SkipLastLine = 32, SkipLastLineWithVisibleChars = 64, DoNotSkipSingleLine = 128
        }

        [Flags]
        public enum LineBreakFlag : long
        {
            None = 0, Mandatory = 1, WordBound = 2, GraphemeBound = 4, Adaptive = 8, TrimEdgeSpaces = 16, TrimIndent = 32
        }

        public enum Direction : long { Auto = 0, Ltr = 1, Rtl = 2, Inherited = 3 }

        public enum Orientation : long { Horizontal = 0, Vertical = 1 }
    }

    public static partial class ThemeDB
    {
        /// <summary>The font controls use when their theme has none.</summary>
        public static Font FallbackFont { get; set; } = new FontFile();
    }

    public partial class Material : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }
    }

    /// <summary>Keeps the shader parameters set on it; no shader runs.</summary>
    public partial class ShaderMaterial : Material
    {
        public new class MethodName : Material.MethodName { }
        public new class PropertyName : Material.PropertyName { }
        public new partial class SignalName : Material.SignalName { }

        private Dictionary<string, Variant> _parameters = new();

        public void SetShaderParameter(StringName param, Variant value)
        {
            lock (_parameters) _parameters[param] = value;
        }

        public Variant GetShaderParameter(StringName param)
        {
            lock (_parameters) return _parameters.TryGetValue(param, out var v) ? v : default;
        }
    }

    public partial class Mesh : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }
    }

    public partial class PrimitiveMesh : Mesh
    {
        public new class MethodName : Mesh.MethodName { }
        public new class PropertyName : Mesh.PropertyName { }
        public new partial class SignalName : Mesh.SignalName { }
    }

    public partial class PlaneMesh : PrimitiveMesh
    {
        public new class MethodName : PrimitiveMesh.MethodName { }
        public new class PropertyName : PrimitiveMesh.PropertyName { }
        public new partial class SignalName : PrimitiveMesh.SignalName { }

        public PlaneMesh() : this(new Vector2(2, 2)) { }

        internal PlaneMesh(Vector2 size) { Size = size; }

        public Vector2 Size { get; set; }
    }

    public partial class QuadMesh : PlaneMesh
    {
        public new class MethodName : PlaneMesh.MethodName { }
        public new class PropertyName : PlaneMesh.PropertyName { }
        public new partial class SignalName : PlaneMesh.SignalName { }

        public QuadMesh() : base(new Vector2(1, 1)) { }
    }

    /// <summary>Keeps per-instance transforms and colours; draws nothing.</summary>
    public partial class MultiMesh : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        public enum TransformFormatEnum : long { Transform2D = 0, Transform3D = 1 }

        private Transform2D[] _transforms = System.Array.Empty<Transform2D>();
        private Color[] _colors = System.Array.Empty<Color>();

        public TransformFormatEnum TransformFormat { get; set; }

        public bool UseColors { get; set; }

        public Mesh Mesh { get; set; }

        /// <summary>Setting it resizes the instance arrays (new instances get identity transforms and white).</summary>
        public int InstanceCount
        {
            get => _transforms.Length;
            set
            {
                int n = Math.Max(0, value), old = _transforms.Length;
                System.Array.Resize(ref _transforms, n);
                System.Array.Resize(ref _colors, n);
                for (int i = old; i < n; i++)
                {
                    _transforms[i] = Transform2D.Identity;
                    _colors[i] = new Color(1, 1, 1, 1);
                }
            }
        }

        public void SetInstanceTransform2D(int instance, Transform2D transform)
        {
            if (CheckIndex(instance)) _transforms[instance] = transform;
        }

        public Transform2D GetInstanceTransform2D(int instance) => CheckIndex(instance) ? _transforms[instance] : Transform2D.Identity;

        public void SetInstanceColor(int instance, Color color)
        {
            if (CheckIndex(instance)) _colors[instance] = color;
        }

        public Color GetInstanceColor(int instance) => CheckIndex(instance) ? _colors[instance] : new Color(1, 1, 1, 1);

        private bool CheckIndex(int instance)
        {
            if (instance >= 0 && instance < _transforms.Length) return true;
            GD.PrintErr($"ERROR: Index p_instance = {instance} is out of bounds (instance_count = {_transforms.Length}).");
            return false;
        }
    }

    /// <summary>Keeps its sources; draws nothing.</summary>
    public partial class TileSet : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        private SortedDictionary<int, TileSetSource> _sources = new();

        /// <summary>Adds the source under the given id, or the next free id; returns the id.</summary>
        public int AddSource(TileSetSource source, int atlasSourceIdOverride = -1)
        {
            int id = atlasSourceIdOverride >= 0 ? atlasSourceIdOverride : (_sources.Count == 0 ? 0 : _sources.Keys.Max() + 1);
            if (_sources.ContainsKey(id))
            {
                GD.PrintErr($"ERROR: Cannot create TileSet source. Another source exists with id {id}.");
                return -1;
            }
            _sources[id] = source;
            return id;
        }

        public TileSetSource GetSource(int sourceId) => _sources.TryGetValue(sourceId, out var s) ? s : null;
    }

    public partial class TileSetSource : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        private protected HashSet<Vector2I> Tiles = new();

        public bool HasTile(Vector2I atlasCoords) => Tiles.Contains(atlasCoords);
    }

    /// <summary>The tiles created at atlas coordinates of a texture.</summary>
    public partial class TileSetAtlasSource : TileSetSource
    {
        public new class MethodName : TileSetSource.MethodName { }
        public new class PropertyName : TileSetSource.PropertyName { }
        public new partial class SignalName : TileSetSource.SignalName { }

        public Texture2D Texture { get; set; }

        public Vector2I TextureRegionSize { get; set; } = new(16, 16);

        public void CreateTile(Vector2I atlasCoords, Vector2I? size = null)
        {
            // The size argument is ignored, so each tile covers a single atlas cell, unlike Godot,
            // where size sets how many cells the tile spans.
            if (!Tiles.Add(atlasCoords)) GD.PrintErr($"ERROR: Cannot create tile at position {atlasCoords}: a tile already exists there.");
        }

        public void RemoveTile(Vector2I atlasCoords)
        {
            if (!Tiles.Remove(atlasCoords)) GD.PrintErr($"ERROR: Cannot remove tile at position {atlasCoords}: there is no tile there.");
        }
    }

    public partial class TileData : GodotObject
    {
        public new class MethodName : GodotObject.MethodName { }
        public new class PropertyName : GodotObject.PropertyName { }
        public new partial class SignalName : GodotObject.SignalName { }
    }

    /// <summary>A translation with no messages: every message translates to itself.</summary>
    public partial class Translation : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        public string Locale { get; set; } = "en";

        /// <summary>
        /// An unknown message returns itself here, unlike Godot, which returns an empty StringName
        /// when the translation lacks the message.
        /// </summary>
        public StringName GetMessage(StringName srcMessage, StringName context = null) => srcMessage;
    }

    /// <summary>Inert.</summary>
    public partial class Environment : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }
    }

    /// <summary>The current locale (default "en") and identity translation: no translation files are shipped.</summary>
    public static partial class TranslationServer
    {
        private static string _locale = "en";

        public static string Translate(StringName message, StringName context = null) => message;

        public static string GetLocale() => _locale;

        public static void SetLocale(string locale) => _locale = string.IsNullOrEmpty(locale) ? "en" : locale;

        /// <summary>A translation for the locale whose messages are their own keys.</summary>
        public static Translation GetTranslationObject(string locale) => new() { Locale = locale };
    }
}
