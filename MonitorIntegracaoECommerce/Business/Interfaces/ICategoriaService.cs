/*
 * Contract for a category fetch job, with an OnFinalizar event carrying a platform value.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface ICategoriaService
    {
        void BuscarCategorias();

        event Action<PlataformaIntegradorECommerce>? OnFinalizar;
    }
}
