namespace SolmeVo.DomainModel;

/// <summary>
/// Item template of the home page's news list: one category (BlogCategoria) with its blogs, each
/// with image and text and, where BtnWebView is set, a button that opens the blog through
/// VMHome.ItemTapped.
/// </summary>
public class WebViewTemplateLoader
{
    /// <summary>The page whose view model (VMHome) runs the button's command.</summary>
    public Page root;

    public object LoadDataTemplate()
    {
        var categoria = new VerticalStackLayout { Padding = new Thickness(10), Spacing = 10 };

        var tituloCategoria = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold };
        tituloCategoria.SetBinding(Label.TextProperty, new Binding("Descricao"));
        categoria.Children.Add(tituloCategoria);

        var blogs = new VerticalStackLayout { Spacing = 10 };
        blogs.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Blogs"));
        BindableLayout.SetItemTemplate(blogs, new DataTemplate(LoadBlogTemplate));
        categoria.Children.Add(blogs);

        return categoria;
    }

    object LoadBlogTemplate()
    {
        var blog = new VerticalStackLayout { Spacing = 5 };

        var imagem = new Image { HeightRequest = 150, Aspect = Aspect.AspectFill };
        imagem.SetBinding(Image.SourceProperty, new Binding("UrlImagem"));
        blog.Children.Add(imagem);

        var titulo = new Label { FontSize = 15, FontAttributes = FontAttributes.Bold };
        titulo.SetBinding(Label.TextProperty, new Binding("Titulo"));
        blog.Children.Add(titulo);

        var texto = new Label { FontSize = 14 };
        texto.SetBinding(Label.TextProperty, new Binding("Texto"));
        blog.Children.Add(texto);

        var botao = new Button { CornerRadius = 5, FontAttributes = FontAttributes.Bold };
        botao.SetBinding(Button.TextProperty, new Binding("TextoBtn"));
        botao.SetBinding(VisualElement.IsVisibleProperty, new Binding("BtnWebView"));
        botao.SetBinding(Button.CommandProperty, new Binding("BindingContext.ItemTapped", source: root));
        botao.SetBinding(Button.CommandParameterProperty, new Binding("."));
        blog.Children.Add(botao);

        return blog;
    }
}
