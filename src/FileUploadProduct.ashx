<%@ WebHandler Language="C#" Class="MelroNia.FileUploadProduct" %>
