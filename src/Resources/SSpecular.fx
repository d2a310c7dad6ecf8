// Placeholder effect: the parameters the program sets and one technique of one pass.
float4x4 WorldViewProjection;
float4x4 View;
float4x4 World;

technique SSpecular
{
    pass P0
    {
    }
}
