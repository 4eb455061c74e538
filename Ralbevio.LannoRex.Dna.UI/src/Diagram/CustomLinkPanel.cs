/*
 * Keeps a link panel's Route using the same DataContext as the panel. Whenever the panel's route
 * or its data context changes, the route's DataContext is reset to the panel's current one.
 */
using System.Windows;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    internal class CustomLinkPanel : LinkPanel
    {
        #region initialize
        static CustomLinkPanel()
        {
            // Both callbacks are needed because either value may be set first, and each change
            // copies the context again, so the order does not matter.
            Northwoods.GoXam.Link.RouteProperty.OverrideMetadata(typeof(CustomLinkPanel),
                new FrameworkPropertyMetadata(OnRouteChanged));

            DataContextProperty.OverrideMetadata(typeof(CustomLinkPanel),
                new FrameworkPropertyMetadata(OnDataContextChanged));
        }
        #endregion

        #region event handler

        private static void OnRouteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Route route = e.NewValue as Route;
            if (route != null)
            {
                // A route cleared to null is left alone.
                route.DataContext = ((CustomLinkPanel)d).DataContext;
            }
        }

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomLinkPanel s = (CustomLinkPanel)d;
            // Reads the route through the attached getter on this panel, and a panel without a
            // route is skipped.
            Route route = Northwoods.GoXam.Link.GetRoute(d);
            if (route != null)
            {
                route.DataContext = s.DataContext;
            }
        }
        #endregion
    }
}
