<%@ WebService Language="C#" Class="MelroNia.Autocompletado" %>
