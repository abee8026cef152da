/*
 * Reports the Revit UI theme as Light, Dark or Unknown to a callback supplied by the caller, once
 * at Init and again on each theme change. Everything is reached through reflection. It first
 * subscribes to a ThemeChanged instance event on the UI application. Only if that fails does it
 * subscribe to a static ThemeChanged event on RibbonControl, taken from the loaded assembly named
 * "Windows". Both paths call the same handler, which re-reads the theme from RibbonControl's
 * static RibbonTheme property. Shutdown removes whichever subscription exists and drops the
 * callback.
 */
using System;
using System.Linq;

namespace Environment
{
    public static class ThemeCompat
    {
        // храним делегаты, чтобы корректно отписаться при выгрузке
        private static Delegate? _revitThemeHandler;
        private static Delegate? _ribbonStaticHandler;
        /// <summary>
        /// Cleared by Shutdown, so an event that arrives afterwards invokes nothing.
        /// </summary>
        private static Action<ThemeKind>? _onChanged;

        public static void Init(Autodesk.Revit.UI.UIControlledApplication app, Action<ThemeKind> onApplyTheme)
        {
            _onChanged = onApplyTheme;
            // The callback receives the current theme immediately, before any event has fired.
            _onChanged?.Invoke(GetCurrentTheme());

            if (!SubscribeRevitDynamicEvent(app))
                SubscribeRibbonStaticEvent();
        }

        public static void Shutdown(Autodesk.Revit.UI.UIControlledApplication app)
        {
            UnsubscribeRevitDynamicEvent(app);
            UnsubscribeRibbonStaticEvent();
            _onChanged = null;
        }

        // ===== A) Динамическое событие Revit =====
        private static bool SubscribeRevitDynamicEvent(Autodesk.Revit.UI.UIControlledApplication app)
        {
            try
            {
                var ei = app.GetType().GetEvent("ThemeChanged", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (ei == null) return false;

                // ищем обработчик (sender, args) → void
                var mi = typeof(ThemeCompat).GetMethod(nameof(OnAnyThemeEvent),
                           System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static,
                           null, new[] { typeof(object), typeof(EventArgs) }, null);

                // The static handler binds with a null target. If its (object, EventArgs)
                // signature cannot fit the event's delegate type, the exception is caught and the
                // false result sends Init to the static fallback.
                var handler = Delegate.CreateDelegate(ei.EventHandlerType!, null, mi, throwOnBindFailure: true);
                ei.AddEventHandler(app, handler);
                _revitThemeHandler = handler;
                return true;
            }
            catch { return false; }
        }

        private static void UnsubscribeRevitDynamicEvent(Autodesk.Revit.UI.UIControlledApplication app)
        {
            try
            {
                // There is nothing to remove when the dynamic subscription never succeeded.
                if (_revitThemeHandler == null) return;
                var ei = app.GetType().GetEvent("ThemeChanged", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                ei?.RemoveEventHandler(app, _revitThemeHandler);
            }
            catch { }
            finally { _revitThemeHandler = null; }
        }

        // ===== B) Статическое событие RibbonControl =====
        private static bool SubscribeRibbonStaticEvent()
        {
            try
            {
                // Matches the first loaded assembly whose simple name is "Windows"; if none is
                // loaded, the chain yields null and no subscription is made.
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name.Equals("Windows", StringComparison.OrdinalIgnoreCase));
                var t = asm?.GetType("Autodesk.Windows.RibbonControl");
                var ei = t?.GetEvent("ThemeChanged", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (ei == null) return false;

                var mi = typeof(ThemeCompat).GetMethod(nameof(OnAnyThemeEvent),
                           System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static,
                           null, new[] { typeof(object), typeof(EventArgs) }, null);

                var handler = Delegate.CreateDelegate(ei.EventHandlerType!, null, mi, throwOnBindFailure: true);
                // A null target attaches the handler to the static event rather than to an
                // instance.
                ei.AddEventHandler(null, handler);
                _ribbonStaticHandler = handler;
                return true;
            }
            catch { return false; }
        }

        private static void UnsubscribeRibbonStaticEvent()
        {
            try
            {
                if (_ribbonStaticHandler == null) return;
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name.Equals("Windows", StringComparison.OrdinalIgnoreCase));
                var t = asm?.GetType("Autodesk.Windows.RibbonControl");
                var ei = t?.GetEvent("ThemeChanged", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                ei?.RemoveEventHandler(null, _ribbonStaticHandler);
            }
            catch { }
            finally { _ribbonStaticHandler = null; }
        }

        /// <summary>
        /// The event arguments are ignored; the theme is read fresh from the ribbon each time the
        /// event fires.
        /// </summary>
        private static void OnAnyThemeEvent(object? sender, EventArgs? _)
            => _onChanged?.Invoke(GetCurrentTheme());

        // ===== Чтение текущей темы =====
        // Берём значение статического свойства темы у RibbonControl
        public static ThemeKind GetCurrentTheme()
        {
            try
            {
                // ribbon-статик
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name.Equals("Windows", StringComparison.OrdinalIgnoreCase));
                var t = asm?.GetType("Autodesk.Windows.RibbonControl");
                var pi = t?.GetProperty("RibbonTheme", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                var val = pi?.GetValue(null);
                // The value is treated as an enum and matched by member name, case-insensitively.
                // Any other name, a missing assembly, type or property, or any exception while
                // reading yields Unknown.
                if (val != null)
                {
                    var name = Enum.GetName(val.GetType(), val!);
                    if (string.Equals(name, "Dark", StringComparison.OrdinalIgnoreCase)) return ThemeKind.Dark;
                    if (string.Equals(name, "Light", StringComparison.OrdinalIgnoreCase)) return ThemeKind.Light;
                }

                return ThemeKind.Unknown;
            }
            catch
            {
                return ThemeKind.Unknown;
            }
        }

        /// <summary>
        /// Unknown covers both failed reads and theme names other than Light and Dark.
        /// </summary>
        public enum ThemeKind { Unknown, Light, Dark }
    }
}
