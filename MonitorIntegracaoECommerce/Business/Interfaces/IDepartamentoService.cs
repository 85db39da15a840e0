/*
 * Contract for a department fetch job, with an OnFinalizar event carrying a platform value.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IDepartamentoService
    {
        void BuscarDepartamentos();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
