using MauiOrdens.Services;

namespace SolmeVo.Services
{
    public static class Funcoes
    {
        /// <summary>
        /// Base address of the load-posting server, ending in "/".
        /// </summary>
        public static string ServerPost() => Constantes.endUrlSys + "/";
    }
}
