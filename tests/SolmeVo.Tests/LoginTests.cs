/*
 * Covers the login flow through the phone harness. It follows how each seeded CPF leads to the
 * register, reset, create-access, SMS-code or home page, then covers staff password login, SMS
 * code entry with resend and support requests, device reset, registration checks with the privacy
 * term, and support contact when the server is down or access cannot be granted. Entrar, which
 * types a CPF and taps Entrar, opens nearly every flow. Several tests stop and restart the API
 * mid-flow to reach error branches, and then read Dados and Preferences.Default to see what was
 * stored or sent.
 */
using SolmeVo.Host;

namespace SolmeVo.Tests;

public class LoginTests : Cenario
{
    static void Entrar(Telefone t, string cpf)
    {
        // Digitar waits for the field label, so Entrar also works right after a page change.
        Digitar(t, "Número do CPF", cpf);
        Tocar(t, "Entrar");
    }

    [Fact]
    public void Entrar_leva_cada_cpf_ao_seu_caminho()
    {
        var t = Iniciar();
        Tocar(t, "Entrar");
        Ver(t, "Por favor, digite seu CPF!");
        // Each CPF ends on a different page hint, so the server's answer for that person picks the
        // next page.
        Entrar(t, "45612378955");
        Ver(t, "Clique para se cadastrar");
        Entrar(t, "98765432100");
        Ver(t, "Clique para resetar acesso");
        Entrar(t, "12345678909");
        Ver(t, "Clique para criar acesso");
        Entrar(t, "11144477735");
        Ver(t, "Digite o código que enviamos por SMS");

        // The offline phone reports the missing connection without reaching the API.
        var offline = Iniciar(ajustar: o => o.Offline = true);
        Entrar(offline, "52998224725");
        Ver(offline, "Sem conexão de internet!");

        var validado = Iniciar();
        Entrar(validado, "52998224725");
        Ver(validado, "OLÁ, JOAO");
        // A validated driver's type and person 0's device code are saved, the same keys other
        // tests seed to start logged in.
        Assert.Equal("MOTORISTA", Preferences.Default.Get("TipoUser", ""));
        Assert.Equal(Dados.Pessoas[0].Dispositivo, Preferences.Default.Get("Codigo", ""));
    }

    [Fact]
    public void Colaborador_entra_com_senha_pelo_endereco_de_autenticacao()
    {
        var t = Iniciar();
        // This CPF leads to a password field instead of the SMS page.
        Entrar(t, "39053344705");
        Ver(t, "[Senha: ]");
        Digitar(t, "Senha", "errada");
        Tocar(t, "Entrar");
        Responder(t, "Login ou senha incorreto. Tente novamente!", "Ok");
        Digitar(t, "Senha", "gestor123");
        Tocar(t, "Entrar");
        Ver(t, "[Início]");
        Ok(t.Aba("Perfil"));
        Ver(t, "COLABORADOR");
    }

    [Fact]
    public async Task Codigo_sms_valida_o_motorista_e_o_suporte_envia_o_email()
    {
        var t = Iniciar();
        Entrar(t, "11144477735");
        Ver(t, "Digite o código que enviamos por SMS");
        // With the API stopped, the resend fails and the button comes back enabled, shown as
        // <Reenviar código>.
        await PararApi();
        Tocar(t, "Reenviar código");
        Responder(t, "Desculpe, erro ao reenviar seu código!", "OK");
        Ver(t, "<Reenviar código>");
        // The restarted API holds freshly seeded data, so the flow begins again from login.
        await IniciarApi();
        Tocar(t, "Voltar");
        Ver(t, "Faça seu login");
        Entrar(t, "11144477735");
        Tocar(t, "Reenviar código");
        Ver(t, "Seus código foi reenviado!");
        // A successful resend starts a countdown; the 40 s wait leaves room for it to run out and
        // re-enable the button.
        Ver(t, "Reenviar em 29 s");
        Assert.True(t.AguardarTexto("<Reenviar código>", 40), t.Tela());
        Digitar(t, "Código", "12345");
        // Five digits keep Enviar disabled; six enable it, yet a wrong code is still rejected.
        Ver(t, "(Enviar, desativado)");
        Digitar(t, "Código", "000000");
        Tocar(t, "Enviar");
        Ver(t, "Código inválido, por favor digite o código correto!");

        Tocar(t, "Clique para contatar o suporte");
        // Parentheses fail the digits-only check, "11 9999" has fewer than 10 digits, and "11
        // 9999a-8888" reaches a generic error alert with no busy text left behind.
        Responder(t, "Digite seu celular", "(11) 99999");
        Responder(t, "Digite apenas números!", "Ok");
        Tocar(t, "Clique para contatar o suporte");
        Responder(t, "Digite seu celular", "11 9999");
        Responder(t, "no mínimo 10 dígitos", "Ok");
        Tocar(t, "Clique para contatar o suporte");
        Responder(t, "Digite seu celular", "11 9999a-8888");
        Responder(t, "Erro: ", "Ok");
        Assert.DoesNotContain("Enviando solicitação", t.Tela());
        Tocar(t, "Clique para contatar o suporte");
        Responder(t, "Digite seu celular", "11 99999-8888");
        // Spaces and a hyphen are accepted. The email goes to the support address with the
        // formatted CPF, the contact on file and the number reduced to digits.
        Responder(t, "Sua solicitação foi enviada com sucesso!", "Ok");
        Ver(t, "Faça seu login");
        var email = Assert.Single(Dados.EmailsEnviados);
        Assert.Equal("suporte@transportadora.example", email.Destinatarios[0].Email);
        Assert.Contains("CPF 111.444.777-35", email.Mensagem);
        Assert.Contains("contato atual (011) 9 1234-5678", email.Mensagem);
        Assert.Contains("número 11999998888", email.Mensagem);

        Entrar(t, "11144477735");
        // The code the API holds for person 1 completes the login.
        Digitar(t, "Código", Dados.Pessoas[1].CodigoSms);
        Tocar(t, "Enviar");
        Ver(t, "[Início]");
    }

    [Fact]
    public void Resetar_acesso_leva_ao_codigo()
    {
        var t = Iniciar();
        Entrar(t, "98765432100");
        Tocar(t, "Clique para resetar acesso");
        Responder(t, "Deseja remover o acesso do dispositivo conectado?", "Sim");
        Ver(t, "Digite o código que enviamos por SMS");
        // After the reset, person 3's device code is the one saved.
        Assert.Equal(Dados.Pessoas[3].Dispositivo, Preferences.Default.Get("Codigo", ""));
    }

    [Fact]
    public void Cadastro_e_privacidade_criam_o_acesso()
    {
        var t = Iniciar();
        Entrar(t, "45612378955");
        Tocar(t, "Clique para se cadastrar");
        Tocar(t, "Voltar");
        Entrar(t, "45612378955");
        Tocar(t, "Clique para se cadastrar");
        Tocar(t, "Cadastrar");
        // Checks fire in this order: empty fields, CPF length, non-digit characters, mobile length
        // of 8 or 9, DDD length, CPF check digits, an existing person, then success; "12345678900"
        // has 11 digits but fails the check digits.
        Responder(t, "Todos os campos devem ser preenchidos!", "OK");
        Digitar(t, "Nome completo", "JOSE SANTOS");
        Digitar(t, "DDD", "11");
        Digitar(t, "Celular", "999998888");
        Digitar(t, "CPF", "1234567890");
        Tocar(t, "Cadastrar");
        Responder(t, "Cpf deve conter 11 dígitos!", "OK");
        Digitar(t, "Celular", "9999.8888");
        Tocar(t, "Cadastrar");
        Responder(t, "Os campos não devem conter caracteres!", "OK");
        Digitar(t, "CPF", "12345678900");
        Digitar(t, "Celular", "9999");
        Tocar(t, "Cadastrar");
        Responder(t, "Celular deve conter 8 ou 9 dígitos!", "OK");
        Digitar(t, "Celular", "999998888");
        Digitar(t, "DDD", "1");
        Tocar(t, "Cadastrar");
        Responder(t, "Ddd deve conter 2 dígitos!", "OK");
        Digitar(t, "DDD", "11");
        Digitar(t, "CPF", "12345678900");
        Tocar(t, "Cadastrar");
        Responder(t, "CPF informado é inválido!", "OK");
        Digitar(t, "CPF", "52998224725");
        Tocar(t, "Cadastrar");
        Responder(t, "Você já possui cadastro", "OK");
        Digitar(t, "CPF", "45612378955");
        Tocar(t, "Cadastrar");
        Responder(t, "Casdatro realizado com sucesso!", "OK");
        // The new person is stored with DDD and mobile joined into one number.
        Assert.Contains(Dados.Pessoas, p => p.CnpjCpf == "45612378955" && p.Celular == "11999998888");

        Ver(t, "Li e concordo com o termo.");
        Tocar(t, "Prosseguir");
        Responder(t, "Para prosseguir, você precisa aceitar os termos!", "Ok");
        // "marque" ticks the term box; Voltar with it ticked asks for it to be unticked first.
        t.Executar("marque");
        Tocar(t, "Voltar");
        Responder(t, "dermarque o checkbox", "Ok");
        Tocar(t, "Prosseguir");
        Responder(t, "Você liberou seu acesso", "Ok");
        Ver(t, "Digite o código que enviamos por SMS");
    }

    [Fact]
    public async Task Sem_resposta_do_servidor_o_suporte_envia_o_pedido()
    {
        // The API is down before launch, so the login attempt gets no reply and the support
        // request is sent after the restart.
        await PararApi();
        var t = Iniciar(new() { ["Cpf"] = "52998224725", ["Nome"] = "JOAO PEREIRA" });
        Entrar(t, "52998224725");
        Ver(t, "Sem retorno!");
        await IniciarApi();
        Tocar(t, "Clique para contatar o suporte");
        Responder(t, "Digite seu celular", "11 98888-7777");
        Responder(t, "Sua solicitação foi enviada com sucesso!", "Ok");
        Ver(t, "Faça seu login");
        var email = Assert.Single(Dados.EmailsEnviados);
        // The message carries the formatted CPF and states that the reset failed.
        Assert.Contains("CPF 529.982.247-25, não conseguiu resetar", email.Mensagem);
        Assert.Contains("número 11988887777", email.Mensagem);
    }

    [Fact]
    public void Privacidade_sem_acesso_liberado_pede_contato_ao_suporte()
    {
        var t = Iniciar();
        Entrar(t, "12345678909");
        Tocar(t, "Clique para criar acesso");
        Ver(t, "Li e concordo com o termo.");
        // Removing the person after the term page is shown makes the grant fail; that alert takes
        // the phone number directly.
        Dados.Pessoas.RemoveAll(p => p.CnpjCpf == "12345678909");
        t.Executar("marque");
        Tocar(t, "Prosseguir");
        Responder(t, "Não foi possível liberar o acesso!", "19 99887-7665");
        Responder(t, "Sua solicitação foi enviada com sucesso!", "Ok");
        Ver(t, "Faça seu login");
        var email = Assert.Single(Dados.EmailsEnviados);
        Assert.Contains("CPF 123.456.789-09, não conseguiu gerar pessoa token", email.Mensagem);
        Assert.Contains("número 19998877665", email.Mensagem);
    }
}
