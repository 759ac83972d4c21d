<%@ Page Language="C#" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        Rensatix.Utilitarios.WebMethods metodos = new Rensatix.Utilitarios.WebMethods(this);
        metodos.Alert("Proceso \"terminado\"");
        metodos.Open("http://localhost/Reporte.aspx");
    }
</script>
<html><body><form runat="server"></form></body></html>
