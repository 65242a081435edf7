using System;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// Base of the wizard page view models. MainViewModel calls OnLeavingPage on the old page and
    /// OnEnteringPage on the new one at every page change.
    /// </summary>
    public abstract class ViewModelBase : PropertyNotifyBase
    {
        protected ViewModelBase(string displayname, PageType pageType)
            : base(displayname)
        {
            PageType = pageType;
        }

        public PageType PageType
        {
            get;
            private set;
        }

        /// <summary>
        /// Called when the page becomes the current page.
        /// </summary>
        public virtual void OnEnteringPage()
        {
        }

        /// <summary>
        /// Called when another page replaces this one.
        /// </summary>
        public virtual void OnLeavingPage()
        {
        }
    }
}
