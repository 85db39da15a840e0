/*
 * Contract for a brand fetch job, with an OnFinalizar event carrying a platform value.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IMarcaService
    {
        void BuscarMarcas();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
