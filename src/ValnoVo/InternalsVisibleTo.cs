// The presenter and creator programs (ValnoVo.Presenter.exe, ValnoVo.Creator.exe) and the
// mobile client's gadget server stand-in start ValnoVo's own internal classes (ChartForm,
// GlobalInfo, IpcHostForm, IpcChannel, GadgetDesignerForm); the tests reach them too.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.Presenter")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.Creator")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.GadgetServer")]
