/*
 * Immutable event data carrying an expand-or-collapse flag and a name, both fixed by the
 * constructor and readable only.
 */
using System;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    public class ExpandEventArgs : EventArgs
    {
        public bool Expanded { get; }
        public string Name { get; }

        public ExpandEventArgs(bool expanded, string name)
        {
            Expanded = expanded;
            Name = name;
        }
    }
}
