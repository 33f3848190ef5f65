// Stand-in for the phone: runs the app in this console. Starts the API stand-in in-process when
// nothing listens on its port, prints the page on top after each change and takes typed lines.
using SolmeVo.Host;

var opcoes = Opcoes.DeArgs(args);
await using var api = await Telefone.GarantirApi();
var telefone = Telefone.Iniciar(opcoes);
telefone.Aguardar();
Console.WriteLine(telefone.Tela());
Console.WriteLine(Telefone.Ajuda);
string linha;
while ((linha = Console.ReadLine()) != null)
{
    if (linha.Trim() is "sair" or "exit")
        break;
    if (linha.Trim().Length == 0)
        continue;
    Console.WriteLine(telefone.Executar(linha));
    telefone.Aguardar();
    Console.WriteLine(telefone.Tela());
}
