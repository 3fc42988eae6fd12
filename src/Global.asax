<%@ Application Codebehind="Global.asax.cs" Inherits="Gestor.Global" Language="C#" %>
