/*
 * Exercises the logged-in shell: home news and the bell, missing news or weather, the
 * session-check timer, weather without location, the Services menu and profile, session expiry,
 * account cancellation and network loss. Motorista starts with a saved driver session and waits
 * for the home tab. Tests edit Dados before launch to shape the first load, or afterwards to
 * change what a later refresh or check returns.
 */
using SolmeVo.Host;

namespace SolmeVo.Tests;

public class ShellTests : Cenario
{
    static Telefone Motorista()
    {
        var t = Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "MOTORISTA", ["Codigo"] = "0" });
        Ver(t, "[Início]");
        return t;
    }

    [Fact]
    public void Inicio_mostra_as_novidades_e_o_sino()
    {
        // This post gets its own link and label, so it shows a custom button instead of "Saiba
        // mais".
        var armazem = Dados.BlogCategorias[1].Blogs[1];
        (armazem.Url, armazem.TextoBtn) = ("http://www.transportadora.example/armazem", "Ver armazém");
        var t = Motorista();
        Ver(t, "Safra recorde");
        Assert.DoesNotContain("Aviso interno", t.Tela());
        // Exactly one line starts with "(Saiba mais", so only one post keeps the default button.
        Assert.Single(t.Tela().Split('\n'), l => l.StartsWith("(Saiba mais"));
        Tocar(t, "ícone 1");
        Ver(t, "Voce nao possui mensagens no momento!");
        Ok(t.Responder("OK"));
        Tocar(t, "Saiba mais");
        Ver(t, "[web: https://www.transportadora.example/safra]");
        Assert.Equal("voltou", t.Voltar());
        Tocar(t, "Ver armazém");
        Ver(t, "[web: http://www.transportadora.example/armazem]");
    }

    [Fact]
    public void Sem_novidades_nem_tempo_avisa_e_o_app_segue()
    {
        // Without categories or stations, home shows an error alert and the location notice, and
        // the profile tab still opens afterwards.
        Dados.BlogCategorias = null;
        Dados.Estacoes.Clear();
        var t = Motorista();
        Responder(t, "Erro! Entre em contato com o suporte.", "OK");
        Ver(t, "ATIVE SUA LOCALIZAÇÃO!");
        Thread.Sleep(1000);
        Ok(t.Aba("Perfil"));
        Ver(t, "529.982.247-25");
    }

    [Fact]
    public void Verificacao_da_sessao_tem_um_temporizador_por_vez()
    {
        var t = Iniciar();
        var vm = new SolmeVo.ViewsModel.VMShell { Atualizacao = true };
        // One call with Atualizacao set starts one timer; 11.5 s later there is still exactly one,
        // so ticks add no timers.
        t.Principal.Invocar(vm.VerificarValidade);
        Assert.Equal(1, t.Principal.TemporizadoresAtivos);
        Thread.Sleep(11500);
        Assert.Equal(1, t.Principal.TemporizadoresAtivos);
    }

    [Fact]
    public void Sem_novidades_mostra_o_tempo_do_lugar_padrao_sem_localizacao()
    {
        var t = Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "MOTORISTA", ["Codigo"] = "0" },
            o => o.LocalizacaoNegada = true);
        Ver(t, "[Início]");
        Dados.BlogCategorias.RemoveAll(c => c.Id != 1);
        Ok(t.Aba("Serviços"));
        Ok(t.Aba("Início"));
        Ver(t, "DADOS DE Campinas");
        Ver(t, "PERMITA ACESSO A SUA LOCALIZAÇÃO!");
        Ver(t, "22 °C");

        // With location allowed and person 0's device code, the place name and a comma decimal
        // appear.
        var comLocalizacao = Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "MOTORISTA", ["Codigo"] = Dados.Pessoas[0].Dispositivo });
        Ver(comLocalizacao, "Campinas - São Paulo");
        Ver(comLocalizacao, "27,5 °C");
    }

    [Fact]
    public void Servicos_abre_a_pagina_do_menu_e_perfil_sai()
    {
        var t = Motorista();
        Ok(t.Aba("Serviços"));
        Tocar(t, "Relatórios");
        Ver(t, "Não foi possível localizar a página");
        Ok(t.Responder("OK"));
        Tocar(t, "Classificações");
        Tocar(t, "Filtrar");
        Ver(t, "[Filial:");
        // Picking the branch closes the filter panel; VerQue waits until the plate shows and the
        // panel is gone.
        Assert.StartsWith("escolheu", t.Executar("escolha Filial = Filial Sul"));
        VerQue(t, tela => tela.Contains("BBB0101") && !tela.Contains("[Filial:"));
        Tocar(t, "BBB0101");
        Ver(t, "Placa: BBB0101");

        Ok(t.Aba("Perfil"));
        Ver(t, "529.982.247-25");
        Ver(t, "(011) 9 8765-4321");
        Ver(t, "MOTORISTA");
        Tocar(t, "Sair");
        Ok(t.Responder("Sim"));
        Ver(t, "Faça seu login");
    }

    [Fact]
    public void Sessao_que_deixa_de_ser_validada_volta_ao_login()
    {
        var t = Motorista();
        Ver(t, "OLÁ, JOAO");
        // Once the API stops validating the person, the periodic check expires the session within
        // 30 s.
        Dados.Pessoas[0].Validado = false;
        Assert.True(t.AguardarTexto("Sua sessão expirou.", 30), t.Tela());

        // Staff are not checked, even under the CPF of a driver who is no longer validated.
        var colaborador = Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "COLABORADOR" });
        Ver(colaborador, "[Início]");
        // The full 15 s pass without the login page returning.
        Assert.False(colaborador.AguardarTexto("Faça seu login", 15), colaborador.Tela());
    }

    [Fact]
    public void Cancelar_conta_pede_o_cpf_e_confirma()
    {
        var t = Motorista();
        Ok(t.Aba("Perfil"));
        Ver(t, "DESEJA CANCELAR SUA CONTA?");
        Tocar(t, "ícone 1");
        Responder(t, "Você deseja cancelar sua conta ?", "Sim");
        Responder(t, "Digite seu cpf:", "123");
        // A CPF mismatch answered "Sim" asks again; declining the final warning leaves Assinado
        // true.
        Responder(t, "Cpf digitado não coincide", "Sim");
        Responder(t, "Digite seu cpf:", "52998224725");
        Responder(t, "Não é possível reverter essa operação!", "Não");
        Responder(t, "Processo cancelado! Sua conta ainda continuará ativa.", "Ok");
        Assert.True(Dados.Pessoas[0].Assinado);

        Tocar(t, "ícone 1");
        Responder(t, "Você deseja cancelar sua conta ?", "Sim");
        Responder(t, "Digite seu cpf:", "52998224725");
        Responder(t, "Não é possível reverter essa operação!", "Sim");
        Responder(t, "Conta cancelada com sucesso!", "Ok");
        Ver(t, "Faça seu login");
        Assert.False(Dados.Pessoas[0].Assinado);
    }

    [Fact]
    public void Queda_da_internet_avisa_na_pagina_da_frente()
    {
        var t = Motorista();
        t.Executar("rede off");
        Responder(t, "Sem conexão de internet!", "OK");
        t.Executar("rede on");
        t.Aguardar();
        // After the network comes back, no dialog remains open.
        Assert.Empty(t.Dialogos);
    }
}
