/*
 * Holds the mapper and the two repositories shared by the integration services, plus a logger that
 * subclasses install with SetLogger before calling LogInfo, LogError or LogWarning. Each of those
 * helpers writes the message to that logger and also echoes it to the console.
 */
using AutoMapper;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;
using MonitorIntegracaoECommerce.Infrastructure.MU;
using Serilog.Core;

namespace MonitorIntegracaoECommerce.Business.Services
{
    public abstract class BaseService
    {
        protected readonly IMapper _mapper;
        protected readonly IMURepository _muRepository;
        protected readonly IIderisRepository _iderisRepository;
        private Logger _logger;
        public BaseService(IMapper mapper, IMURepository muRepository, IIderisRepository iderisRepository)
        {
            _mapper = mapper;
            _muRepository = muRepository;
            _iderisRepository = iderisRepository;
        }

        protected void SetLogger(Logger logger)
        {
            _logger = logger;
        }
        protected Logger GetLogger()
        {
            return _logger;
        }

        /// <summary>
        /// _logger starts null, so calling this or the other log helpers before SetLogger throws
        /// NullReferenceException.
        /// </summary>
        protected void LogInfo(string mensagem)
        {
            _logger.Information(mensagem);
            System.Console.WriteLine(mensagem);
        }

        protected void LogError(string mensagem)
        {
            _logger.Error(mensagem);
            System.Console.WriteLine(mensagem);
        }

        protected void LogWarning(string mensagem)
        {
            _logger.Warning(mensagem);
            System.Console.WriteLine(mensagem);
        }
    }

}
