<%@ Application Inherits="GarveLor.Global" Language="C#" %>
