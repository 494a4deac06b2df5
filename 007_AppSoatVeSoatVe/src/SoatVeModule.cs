using AppSoatVe.Shared.Services;
using AppSoatVe.SoatVe.Interfaces.Api;
using AppSoatVe.SoatVe.Interfaces.Db;
using AppSoatVe.SoatVe.Interfaces.Repositories;
using AppSoatVe.SoatVe.Repositories;
using AppSoatVe.SoatVe.Repositories.Api;
using AppSoatVe.SoatVe.Repositories.Db;
using AppSoatVe.SoatVe.Services;
using AppSoatVe.SoatVe.Views;
using AppSoatVe.SoatVe.Views.Constantes;
using AppSoatVe.SoatVe.Views.ListadoVentas;
using AppSoatVe.SoatVe.Views.Procesar;
using Prism.Ioc;
using Prism.Modularity;
using Infra.Common.Base.AppExt;
using AppSoatVe.SoatVe.Core;
using Prism.Events;
using AppSoatVe.SoatVe.Mock;

namespace AppSoatVe.SoatVe
{
    public partial class SoatVeModule : IModule
    {
        /// <summary>
        /// Prism calls this after the module's types are registered. The body is empty, so
        /// readiness triggers no work, and anything placed here would run only once the container
        /// is fully built.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
