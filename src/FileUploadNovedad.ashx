<%@ WebHandler Language="C#" Class="MelroNia.FileUploadNovedad" %>
