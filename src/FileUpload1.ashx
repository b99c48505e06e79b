<%@ WebHandler Language="C#" Class="MelroNia.FileUpload1" %>
