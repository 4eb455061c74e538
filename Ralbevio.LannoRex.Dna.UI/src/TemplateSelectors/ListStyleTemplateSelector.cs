/*
 * Chooses a DataTemplate for a ListStyleWrapper by resource key, based on whether the item carries
 * a NoneType kind or a list style, and on the Zoomed flag. Keys are resolved with FindResource
 * from the container element, so the templates must be reachable from that element's resource
 * scope. Null is returned for other item types, for containers that are not FrameworkElements, and
 * for combinations that have no template.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.TemplateSelectors
{
    internal class ListStyleTemplateSelector : DataTemplateSelector
    {
        #region Fields

        private bool mZoomed = false;

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Zoomed is a plain field with no change notification, so items that already have a
        /// template keep it until selection runs again.
        /// </summary>
        public bool Zoomed
        {
            get
            {
                return mZoomed;
            }
            set
            {
                mZoomed = value;
            }
        }

        #endregion //Properties

        #region Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var listStyleItem = item as ListStyleWrapper;

            if (listStyleItem != null)
            {
                FrameworkElement element = container as FrameworkElement;
                if (element != null)
                {
                    string template = null;
                    // When NoneType holds a kind other than None, only that kind decides the
                    // template, and Style is not read.
                    if (listStyleItem.NoneType != ListType.None)
                    {
                        // Unzoomed, Bullet maps to SimpleBulletNoneTemplate and both number kinds
                        // map to NumberNoneTemplate. Zoomed, only Multilevel has a template,
                        // so a zoomed Bullet item gets null.
                        if (!mZoomed)
                        {
                            if (listStyleItem.NoneType == ListType.Bullet)
                            {
                                template = "SimpleBulletNoneTemplate";
                            }
                            else if (listStyleItem.NoneType == ListType.Numbered || listStyleItem.NoneType == ListType.Multilevel)
                            {
                                template = "NumberNoneTemplate";
                            }
                        }
                        else 
                        {
                            if(listStyleItem.NoneType == ListType.Multilevel)
                            {
                                template = "NumberNoneZoomTemplate";
                            } 
                        }
                    }
                    else if (listStyleItem.Style != null && listStyleItem.Style.Formatting != null)
                    {
                        var formatting = listStyleItem.Style.Formatting;
                        if (!mZoomed)
                        {
                            // IsSimpleList and Level0.Type are read through .Value, so they must
                            // hold values whenever this branch runs.
                            if (formatting.IsSimpleList.Value)
                            {
                                if (formatting.Level0.Type.Value == ListLevelType.BulletList)
                                {
                                    template = "SimpleBulletTemplate";
                                }
                                else if (formatting.Level0.Type.Value == ListLevelType.NumberList)
                                {
                                    template = "SimpleNumberTemplate";
                                }
                            }
                            else
                            {
                                template = "MultilevelNumberTemplate";
                            }
                        } 
                        else
                        {
                            // Zoomed, only multilevel lists have a template; a zoomed simple
                            // bullet or number list gets null.
                            if (!formatting.IsSimpleList.Value)
                            {
                                template = "MultilevelNumberZoomTemplate";
                            }
                        }
                    }

                    if (!String.IsNullOrEmpty(template))
                    {
                        // The resource lookup walks up from the container, and the as-cast yields
                        // null if the key names something other than a DataTemplate.
                        return element.FindResource(template) as DataTemplate;
                    }
                }
            }

            return null;
        }

        #endregion //Methods
    }
}
