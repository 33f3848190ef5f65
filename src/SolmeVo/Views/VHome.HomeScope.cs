/*
 * Nests a private sealed partial HomeScope type inside the VHome page.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Messaging;

namespace SolmeVo.Views;

	public partial class VHome : ContentPage
	{
		private sealed partial class HomeScope
        {
            /// <summary>
            /// Sets no state; construction has no effect beyond allocation.
            /// </summary>
            public HomeScope()
            {
            }
        }
}
