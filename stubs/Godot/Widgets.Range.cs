// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): ranges: Range (a value kept between MinValue and
// MaxValue - Page and snapped to Step, emitting `value_changed` when it changes), ScrollBar, HScrollBar, VScrollBar,
// Slider, HSlider and TextureProgressBar. Nothing is drawn.
// Written from the game's calls; no engine code runs here.
using System;

namespace Godot
{
    /// <summary>
    /// Value is snapped to Step (from MinValue; Step 0 = no snapping) and clamped to [MinValue, MaxValue - Page].
    /// Setting Value (or Ratio, or a bound that moves it) emits `value_changed` when the value changes;
    /// SetValueNoSignal does not. Defaults as in Godot: 0..100, step 1, page 0.
    /// </summary>
    public partial class Range : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName
        {
            public static readonly StringName ValueChanged = "value_changed";
        }

        public delegate void ValueChangedEventHandler(double value);

        public event ValueChangedEventHandler ValueChanged
        {
            add => AddSignalHandler(SignalName.ValueChanged, value);
            remove => RemoveSignalHandler(SignalName.ValueChanged, value);
        }

        private double _min;
        private double _max = 100;
        private double _step = 1;
        private double _page;
        private double _value;

        public double MinValue
        {
            get => _min;
            set { _min = value; if (_max < _min) _max = _min; ClampPage(); Value = _value; }
        }

        public double MaxValue
        {
            get => _max;
            set { _max = value; if (_min > _max) _min = _max; ClampPage(); Value = _value; }
        }

        public double Step
        {
            get => _step;
            set { _step = Math.Max(0, value); Value = _value; }
        }

        /// <summary>Kept within [0, MaxValue - MinValue]; the value stays at or below MaxValue - Page.</summary>
        public double Page
        {
            get => _page;
            set { _page = value; ClampPage(); Value = _value; }
        }

        public double Value
        {
            get => _value;
            set
            {
                double v = Normalize(value);
                if (v == _value) return;
                _value = v;
                Emit(SignalName.ValueChanged, v);
            }
        }

        /// <summary>Value as a fraction of [MinValue, MaxValue].</summary>
        public double Ratio
        {
            get => _max > _min ? Math.Clamp((_value - _min) / (_max - _min), 0, 1) : 0;
            set => Value = _min + value * (_max - _min);
        }

        public void SetValueNoSignal(double value) => _value = Normalize(value);

        private void ClampPage() => _page = Math.Clamp(_page, 0, Math.Max(0, _max - _min));

        private double Normalize(double value)
        {
            if (double.IsNaN(value)) value = _min;
            if (_step > 0) value = Math.Floor((value - _min) / _step + 0.5) * _step + _min;
            if (value > _max - _page) value = _max - _page;
            if (value < _min) value = _min;
            return value;
        }
    }

    /// <summary>Step 0 by default (no snapping), as in Godot.</summary>
    public partial class ScrollBar : Range
    {
        public new class MethodName : Range.MethodName { }
        public new class PropertyName : Range.PropertyName { }
        public new partial class SignalName : Range.SignalName { }

        public ScrollBar() { Step = 0; }
    }

    public partial class HScrollBar : ScrollBar
    {
        public new class MethodName : ScrollBar.MethodName { }
        public new class PropertyName : ScrollBar.PropertyName { }
        public new partial class SignalName : ScrollBar.SignalName { }
    }

    public partial class VScrollBar : ScrollBar
    {
        public new class MethodName : ScrollBar.MethodName { }
        public new class PropertyName : ScrollBar.PropertyName { }
        public new partial class SignalName : ScrollBar.SignalName { }
    }

    public partial class Slider : Range
    {
        public new class MethodName : Range.MethodName { }
        public new class PropertyName : Range.PropertyName { }
        public new partial class SignalName : Range.SignalName { }
    }

    public partial class HSlider : Slider
    {
        public new class MethodName : Slider.MethodName { }
        public new class PropertyName : Slider.PropertyName { }
        public new partial class SignalName : Slider.SignalName { }
    }

    /// <summary>MouseFilter Pass by default, as in Godot.</summary>
    public partial class TextureProgressBar : Range
    {
        public new class MethodName : Range.MethodName { }
        public new class PropertyName : Range.PropertyName { }
        public new partial class SignalName : Range.SignalName { }

        public TextureProgressBar() { MouseFilter = MouseFilterEnum.Pass; }

        public Texture2D TextureUnder { get; set; }

        public Texture2D TextureOver { get; set; }

        public Texture2D TextureProgress { get; set; }
    }
}
