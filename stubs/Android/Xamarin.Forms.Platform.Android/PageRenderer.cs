// Stand-in for Xamarin.Forms' Android renderers (PageRenderer, ExportRendererAttribute), written for this app from its callers: the renderer an
// app exports for its page type ([assembly: ExportRenderer]) is made for each such page the screen shows, and told
// when the page comes on screen and leaves it.
using System;
using Android.Content;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class PageRenderer : Java.Lang.Object, IRegisterable
    {
        public PageRenderer(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal void Attach() => OnAttachedToWindow();

        internal void Detach() => OnDetachedFromWindow();
    }
}
