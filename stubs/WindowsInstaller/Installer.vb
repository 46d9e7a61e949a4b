' Stands in for the WindowsInstaller COM interop assembly (Interop.WindowsInstaller, imported from
' msi.dll's type library; no package serves it): the two dispatch interfaces of the Windows Installer
' automation object that callers use, with the members they call. The work is done by Windows' own
' "WindowsInstaller.Installer" object; without it (here, under Mono) creating that object fails.
' VB, because C# cannot declare the parameterized properties the callers index.
Imports System.Runtime.InteropServices

Namespace WindowsInstaller

    <ComImport, Guid("000C1090-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Installer
        <DispId(18)> ReadOnly Property ProductInfo(Product As String, Attribute As String) As String
        <DispId(40)> ReadOnly Property RelatedProducts(UpgradeCode As String) As StringList
    End Interface

    <ComImport, Guid("000C1095-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface StringList
        <DispId(0)> Default ReadOnly Property Item(Index As Integer) As String
        <DispId(1)> ReadOnly Property Count As Integer
    End Interface

End Namespace
