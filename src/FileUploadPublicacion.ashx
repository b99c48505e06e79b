<%@ WebHandler Language="C#" Class="MelroNia.FileUploadPublicacion" %>
