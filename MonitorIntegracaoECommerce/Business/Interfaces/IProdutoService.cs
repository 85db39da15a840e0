/*
 * Contract for a product job whose OnFinalizar event carries a platform value, a bool and a
 * DateTime.
 */
using MonitorIntegracaoECommerce.Enums;
using System;

namespace MonitorIntegracaoECommerce.Business.Interfaces
{
    public interface IProdutoService
    {
        void BuscarProdutosErpParaECommerce();

        event Action<PlataformaIntegradorECommerce, bool, DateTime>? OnFinalizar;
    }
}
