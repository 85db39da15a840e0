/*
 * Describes one payment of an order. The constructor starts amounts at zero and texts empty, and
 * the date getters replace unset dates with the current time.
 */
using System;

namespace MonitorIntegracaoECommerce.Infrastructure.MU.DTO
{
    public class ControleIntegracaoPedidoPagamentosDto
    {
        public ControleIntegracaoPedidoPagamentosDto()
        {
            Valor = 0;
            ValorParcela = 0;
            NSU = string.Empty;
            CodigoBarra = string.Empty;
            NossoNumero = string.Empty;
            // Stored as null, so DataVencimento reads as the current time until a real date is
            // set.
            DataVencimento = null;
        }

        private DateTime _dataPagamento;

        private DateTime? _dataVencimento;

        public int OidTipoDocumentoOuAdmCartao { get; set; }

        public string NomeDocumentoIntegrador { get; set; }

        public decimal Valor { get; set; }

        public DateTime DataPagamento
        {
            // An unassigned date is DateTime.MinValue, so reads return DateTime.Now, which changes
            // on each read.
            get => _dataPagamento > DateTime.MinValue ? _dataPagamento : DateTime.Now;
            set => _dataPagamento = value;
        }

        public int NumeroParcelas { get; set; }

        public decimal ValorParcela { get; set; }

        public string AutorizacaoCartao { get; set; }

        public DateTime? DataVencimento
        {
            // Null or MinValue both yield DateTime.Now, so despite the nullable type this getter
            // never returns null.
            get => !_dataVencimento.HasValue || _dataVencimento <= DateTime.MinValue ? DateTime.Now : _dataVencimento;
            set => _dataVencimento = value;
        }

        public string NSU { get; set; } = string.Empty;

        public string CodigoBarra { get; set; } = string.Empty;

        public string NossoNumero { get; set; } = string.Empty;
    }
}
