/*
 * One menu entry: title, icon, the page type it opens and its visibility.
 */
using System;

namespace ZenvoLix.Models
{
    public class FlyoutPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
        public bool IsVisible { get; set; }
    }
}
