<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.CabinaCalificacion" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>CabinaCalificacion</title></head>
<body>
    <form id="form1" runat="server">
        <span id="RANGO"><%= RANGO %></span>
        <span id="RANGOPROXIMO"><%= RANGOPROXIMO %></span>
        <span id="PUNTOS"><%= PUNTOS %></span>
        <span id="PUNTOS_R"><%= PUNTOS_R %></span>
        <span id="PUNTOS_P"><%= PUNTOS_P %></span>
        <span id="ACTIVOS_DIRECTOS"><%= ACTIVOS_DIRECTOS %></span>
        <span id="ACTIVOS_DIRECTOS_R"><%= ACTIVOS_DIRECTOS_R %></span>
        <span id="ACTIVOS_DIRECTOS_P"><%= ACTIVOS_DIRECTOS_P %></span>
        <span id="LINEAS_CALIFICADAS"><%= LINEAS_CALIFICADAS %></span>
        <span id="LINEAS_CALIFICADAS_R"><%= LINEAS_CALIFICADAS_R %></span>
        <span id="LINEAS_CALIFICADAS_P"><%= LINEAS_CALIFICADAS_P %></span>
        <span id="VOLUMEN"><%= VOLUMEN %></span>
        <span id="VOLUMEN_R"><%= VOLUMEN_R %></span>
        <span id="VOLUMEN_P"><%= VOLUMEN_P %></span>
        <span id="VQActualPB"><%= VQActualPB %></span>
        <span id="VQProximoPB"><%= VQProximoPB %></span>
        <span id="PORCENTAJE"><%= PORCENTAJE %></span>
    </form>
</body>
</html>
