using SolmeVo.Host;

namespace SolmeVo.Tests;

public class ShellTests : Cenario
{
    static Telefone Motorista() =>
        Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "MOTORISTA", ["Codigo"] = "0" });

    [Fact]
    public void Inicio_mostra_as_novidades_e_o_sino()
    {
        var t = Motorista();
        Ver(t, "Safra recorde");
        Assert.DoesNotContain("Aviso interno", t.Tela());
        Assert.Single(t.Tela().Split('\n'), l => l.StartsWith("(Saiba mais"));
        Tocar(t, "ícone 1");
        Ver(t, "Voce nao possui mensagens no momento!");
        Ok(t.Responder("OK"));
        Tocar(t, "Saiba mais");
        Ver(t, "=== VWApp");
    }

    [Fact]
    public void Sem_novidades_mostra_o_tempo_do_lugar_padrao_sem_localizacao()
    {
        var t = Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "MOTORISTA", ["Codigo"] = "0" },
            o => o.LocalizacaoNegada = true);
        Dados.BlogCategorias.RemoveAll(c => c.Id != 1);
        t.Aba("Serviços");
        t.Aba("Início");
        Ver(t, "DADOS DE Campinas");
        Ver(t, "PERMITA ACESSO A SUA LOCALIZAÇÃO!");
        Ver(t, "22 °C");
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
        Dados.Pessoas[0].Validado = false;
        Assert.True(t.AguardarTexto("Sua sessão expirou.", 30), t.Tela());
    }
}

public class CargaTests : Cenario
{
    [Fact]
    public void Apontar_carga_com_foto_registra_o_peso()
    {
        var foto = Path.Combine(Path.GetTempPath(), "ticket-teste.png");
        File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
        var t = Iniciar(new() { ["Cpf"] = "52998224725", ["TipoUser"] = "MOTORISTA", ["Codigo"] = "0", ["PessoaId"] = 1 }, o => o.Foto = foto);
        Ok(t.Aba("Serviços"));
        Tocar(t, "Agendamentos");
        Tocar(t, "ícone 1");
        Ver(t, "DESCARGA CONCLUIDA");

        Tocar(t, "MAPA");
        Ver(t, "mapa aberto em -23.9608,-46.3336 (PORTO DE SANTOS)");
        Ok(t.Tocar("MAPA CARGA", 3));
        Ver(t, "Sem coordenadas desse local!");
        Ok(t.Responder("OK"));

        Tocar(t, "APONTAR CARGA");
        Ver(t, "=== VCarga");
        Digitar(t, "Peso líquido", "12");
        Tocar(t, "Enviar");
        Ok(t.Responder("Sim"));
        Ver(t, "Peso líquido deve conter no mínimo 3 dígitos!");
        Ok(t.Responder("OK"));
        Digitar(t, "Peso líquido", "41000");
        Tocar(t, "Enviar");
        Ok(t.Responder("Sim"));
        Ver(t, "E necessário uma foto do ticket de carga!");
        Ok(t.Responder("OK"));
        Tocar(t, "Foto do ticket");
        Tocar(t, "Enviar");
        Ok(t.Responder("Sim"));
        Ver(t, "Deseja realmente enviar essa transação?");
        Ok(t.Responder("Sim"));
        Ver(t, "Peso de carga apontado com sucesso!");
        Ver(t, "=== VAgendamentos");
        Tocar(t, "ícone 1");
        Ver(t, "PESO: 41000 KG");
        Assert.Contains(Dados.Cargas[0].CargaTransacoes, x => x.TransacaoTipoId == 1 && x.Quantidade == 41000 && x.LocalId == 10);
    }
}
