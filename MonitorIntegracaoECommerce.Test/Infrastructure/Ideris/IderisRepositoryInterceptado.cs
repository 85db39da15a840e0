using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using MonitorIntegracaoECommerce.Infrastructure.Ideris;

namespace MonitorIntegracaoECommerce.Test.Infrastructure.Ideris
{
    // O IIderisRepository do programa, com as respostas que o teste escolhe para algumas chamadas (uma falha da API
    // Ideris que o stub não tem como dar); as demais vão ao repositório real. responder devolve null para "chamar o real".
    internal class IderisRepositoryInterceptado : RealProxy
    {
        private readonly IIderisRepository _real;
        private readonly Func<string, object[], object> _responder;

        /// <summary>
        /// typeof(IIderisRepository) makes the transparent proxy implement that interface.
        /// RealProxy comes from .NET Framework remoting.
        /// </summary>
        private IderisRepositoryInterceptado(IIderisRepository real, Func<string, object[], object> responder) : base(typeof(IIderisRepository))
        {
            _real = real;
            _responder = responder;
        }

        public static IIderisRepository Criar(IIderisRepository real, Func<string, object[], object> responder)
        {
            // Every call on the returned object goes through Invoke.
            return (IIderisRepository)new IderisRepositoryInterceptado(real, responder).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage mensagem)
        {
            var chamada = (IMethodCallMessage)mensagem;

            try
            {
                // A null answer means "call the real one", so a responder cannot make a method
                // return null.
                var retorno = _responder(chamada.MethodName, chamada.Args) ?? chamada.MethodBase.Invoke(_real, chamada.Args);
                // Only the return value is passed back, with no out arguments.
                return new ReturnMessage(retorno, null, 0, chamada.LogicalCallContext, chamada);
            }
            catch (TargetInvocationException ex)
            {
                // MethodBase.Invoke wraps whatever the real method throws, and unwrapping hands
                // the caller the original exception. Exceptions thrown by the responder itself are
                // not caught here.
                return new ReturnMessage(ex.InnerException, chamada);
            }
        }
    }
}
