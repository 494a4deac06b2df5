/*
 * Defines enums for tab lifecycle actions and a tab's Intactive or Active status.
 */
using System.Runtime;
using Xamarin.Forms;

namespace Infra.Common.Views
{
    public enum TabActionValues : short
    {
        LostActive, ReActive, OnActive
    }

    public enum TabStatusValues : short
    {
        Intactive, Active, 
    }
}
