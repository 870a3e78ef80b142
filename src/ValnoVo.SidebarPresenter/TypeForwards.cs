using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(ValnoVo.SidebarPresenter))]
[assembly: TypeForwardedTo(typeof(ValnoVo.SidebarItem))]
[assembly: TypeForwardedTo(typeof(ValnoVo.SidebarCurrentItem))]
