namespace SolmeVo.Models;

/// <summary>
/// A news category of the home page with its blogs.
/// </summary>
public class BlogCategoria
{
    public int Id { get; set; }
    public string Descricao { get; set; }
    public List<Blog> Blogs { get; set; } = new List<Blog>();
}

public class Blog
{
    public int Id { get; set; }
    public string Titulo { get; set; }
    public string Texto { get; set; }
    public string UrlImagem { get; set; }
    public string Url { get; set; }
    public string TextoBtn { get; set; }
    /// <summary>Set by VMHome: the blog's button shows only when it has button text.</summary>
    public bool BtnWebView { get; set; }
}
