// AlveMex.Data holds classes named String, HttpMethod and HttpClient (a text resource, the method
// enum and the HTTP device source). Where both System and AlveMex.Data are imported, these names
// mean the System types; the data types are written qualified (AlveMex.Data.HttpClient, ...).
global using String = System.String;
global using HttpMethod = System.Net.Http.HttpMethod;
global using HttpClient = System.Net.Http.HttpClient;
