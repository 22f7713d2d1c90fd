// Sprite switches, each 0 or 1: invert flips the colours, white draws the sprite all white and
// black draws it all black, keeping its alpha.
uniform sampler2D texture;
uniform float invert;
uniform float white;
uniform float black;

void main()
{
    vec4 pixel = texture2D(texture, gl_TexCoord[0].xy) * gl_Color;
    pixel.rgb = mix(pixel.rgb, 1.0 - pixel.rgb, invert);
    pixel.rgb = mix(pixel.rgb, vec3(1.0), white);
    pixel.rgb = mix(pixel.rgb, vec3(0.0), black);
    gl_FragColor = pixel;
}
